/*
 * Data holders for narrator voices, narrator groups, background music, bullet pairs, collections
 * and dialogue lines. Only AnchorTpyeModel calls ViewModelBase.onPropertyChanged, and only through
 * its Name and IsEmotionAnchor wrappers.
 */
using welmetix.Api;
using welmetix.Common;
using System.Collections.ObjectModel;
using System.Windows;

namespace welmetix.Models
{
    public class AnchorModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string issvip { get; set; }

        public string isEmotion { get; set; }

        public string enotionName { get; set; }

        public string degree { get; set; }

        public string style { get; set; }

        /// <summary>
        /// The emotion fields are optional and default to isEmotion "0" and empty strings, so a
        /// plain voice needs only id, name, icon and issvip; all flags are strings.
        /// </summary>
        public AnchorModel(string id, string name, string icon, string issvip, string isEmotion = "0",string enotionName ="",string degree ="",string style = "")
        {
            this.id = id;
            this.name = name;
            this.icon = icon;
            this.issvip = issvip;
            this.isEmotion = isEmotion;
            this.enotionName = enotionName;
            this.degree = degree;
            this.style = style;
        }
    }

    /// <summary>
    /// Each notifying property is backed by a public lowercase auto-property, so writing name or
    /// isEmotionAnchor directly changes the value without calling onPropertyChanged.
    /// </summary>
    public class AnchorTpyeModel : ViewModelBase
    {
        public string id { get; set; }

        public string name { get; set; }

        // 属性的 getter 和 setter
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // 触发属性更改通知
                onPropertyChanged("Name");
            }
        }

        public string type { get; set; }
        public string tag { get; set; }
        public ObservableCollection<DubbingAnchorModel> anchorDatas { get; set; }

        public string isEmotionAnchor { get; set; }
        public string IsEmotionAnchor
        {
            get { return isEmotionAnchor; }
            set
            {
                isEmotionAnchor = value;
                // 触发属性更改通知
                onPropertyChanged("IsEmotionAnchor");
            }
        }
        /// <summary>
        /// Each value is set through its wrapper, which calls onPropertyChanged, and the same value
        /// is then written to the backing property again; IsEmotionAnchor defaults to "0".
        /// </summary>
        public AnchorTpyeModel(string id, string Name,string type,string tag,ObservableCollection<DubbingAnchorModel> anchorDatas,string IsEmotionAnchor = "0")
        {
            this.id = id;
            this.Name = Name;
            this.name = Name;
            this.type = type;
            this.tag = tag;
            this.anchorDatas = anchorDatas;
            this.IsEmotionAnchor = IsEmotionAnchor;
            this.isEmotionAnchor = IsEmotionAnchor;
        }
    }

    public class BackgroundMusicModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public BackgroundMusicModel(string id, string name, string url)
        {
            this.id = id;
            this.name = name;
            this.url = url;
        }
    }

    /// <summary>
    /// Carries two bullet texts together; both start null until set.
    /// </summary>
    public class BulletItem
    {
        public string Bullet1 { get; set; }
        public string Bullet2 { get; set; }
    }

    public class CollectionModel
    {
        public string type { get; set; }
        public string id
        {
            get; set;
        }
        public string name { get; set; }
        public CollectionModel(string type,string id, string name)
        {
            this.type = type;
            this.id = id;
            this.name = name;
        }
    }

    /// <summary>
    /// Describes one dialogue line: every field is a string except anchorModel, which links the
    /// line to its voice, and with no constructor every field starts null until set.
    /// </summary>
    public class DialogueAnchor
    {
        public string way { get; set; }
        public string text { get; set; }

        public string url { get; set; }

        public string speed { get; set; }
        public AnchorModel anchorModel { get; set; }

    }

}
