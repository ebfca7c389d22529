/*
 * Holds one voice presenter as received, together with its samples and a collection flag whose
 * changes are reported through ViewModelBase.onPropertyChanged. All descriptive fields and flags
 * are kept as strings. Only Collection raises change notification, so editing any other field
 * after binding leaves the UI showing the old value.
 */
using welmetix.Common;
using System.Collections.ObjectModel;

namespace welmetix.Models
{
    public class DubbingAnchorModel: ViewModelBase
    {
        public string id { get; set; }
        public string name { get; set; }
        public string vaild { get; set; }
        public string url { get; set; }
        public string desc { get; set; }
        public string country { get; set; }
        public string price { get; set; }
        public string gender { get; set; }
        public string type { get; set; }
        public string lg { get; set; }
        public string character { get; set; }
        public string icon { get; set; }
        public string tag { get; set; }
        public string issvip { get; set; }
        public string issrt { get; set; }
        public string isEmotion { get; set; }
        public string degree { get; set; }
        public string style { get; set; }
        public bool show { get; set; } = false;
        public string index { get; set; } = "0";

        /// <summary>
        /// Raw storage for the collection flag; writing here directly, rather than through
        /// Collection, sends no notification.
        /// </summary>
        public string collection { get; set; } = "0";

        /// <summary>
        /// Bindings must target Collection, because its setter stores into collection and then
        /// reports the name Collection.
        /// </summary>
        public string Collection {
            get { return collection; }
            set
            {
                collection = value;
                onPropertyChanged("Collection");
            }
        }

        public ObservableCollection<DubbingAnchorSampleModel> sample { get; set; }

        /// <summary>
        /// Everything after sample is optional; isEmotionAnchor is stored in isEmotion, and degree
        /// and style default to empty while the flag parameters default to "0".
        /// </summary>
        public DubbingAnchorModel(string id, string name, string vaild, string url, string desc, string country, string price, string gender, string type, string lg, string character, string icon, string tag, string issvip, string issrt, ObservableCollection<DubbingAnchorSampleModel> sample, bool show = false, string index = "0",string Collection = "0", string isEmotionAnchor = "0",string degree ="",string style = "")
        {
            this.id = id;
            this.name = name;
            this.vaild = vaild;
            this.url = url;
            this.desc = desc;
            this.country = country;
            this.price = price;
            this.gender = gender;
            this.type = type;
            this.lg = lg;
            this.character = character;
            this.icon = icon;
            this.tag = tag;
            this.issvip = issvip;
            this.issrt = issrt;
            this.sample = sample;
            this.show = show;
            this.index = index;
            // Going through Collection already fills collection, so both hold the same value after
            // construction.
            this.Collection = Collection;
            this.collection = Collection;
            this.isEmotion = isEmotionAnchor;
            this.degree = degree;
            this.style = style;
        }
    }
}
