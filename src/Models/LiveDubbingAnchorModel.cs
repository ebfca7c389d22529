/*
 * Holds one live voice presenter and its list of samples as plain strings, with no change
 * notification on any field.
 */
using welmetix.Common;
using System.Collections.ObjectModel;

namespace welmetix.Models
{
    public class LiveDubbingAnchorModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string valid { get; set; }
        public string introduce { get; set; }
        public string desc { get; set; }
        public string country { get; set; }
        public string price { get; set; }
        public string gender { get; set; }
        public string type { get; set; }
        public string lg { get; set; }
        public string character { get; set; }
        public string icon { get; set; }
        public string tag { get; set; }

        /// <summary>
        /// Because this is an ObservableCollection, adding or removing samples updates bound lists,
        /// but assigning a new list to this property sends no notification.
        /// </summary>
        public ObservableCollection<LiveDubbingAnchorSampleModel> liveDubbingAnchorSampleList { get; set; }



        /// <summary>
        /// Takes all fourteen values by position; all but the last are strings, so swapping two of
        /// them, such as valid and introduce, still compiles, and argument order must match the
        /// parameter list.
        /// </summary>
        public LiveDubbingAnchorModel(string id, string name, string valid, string introduce, string desc, string country, string price, string gender, string type, string lg, string character, string icon, string tag, ObservableCollection<LiveDubbingAnchorSampleModel> liveDubbingAnchorSampleList)
        {
            this.id = id;
            this.name = name;
            this.valid = valid;
            this.introduce = introduce;
            this.desc = desc;
            this.country = country;
            this.price = price;
            this.gender = gender;
            this.type = type;
            this.lg = lg;
            this.character = character;
            this.icon = icon;
            this.tag = tag;
            this.liveDubbingAnchorSampleList = liveDubbingAnchorSampleList;
        }
    }
}
