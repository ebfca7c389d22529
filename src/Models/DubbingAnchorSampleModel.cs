/*
 * Describes one playable sample of a voice presenter, with its own degree, style and url and with
 * the presenter's name and icon copied alongside.
 */
namespace welmetix.Models
{
    public class DubbingAnchorSampleModel
    {
        public string degree { get; set; }
        public string desc { get; set; }
        public string name { get; set; }
        public string style { get; set; }
        public string url { get; set; }
        public string id { get; set; }
        public string anchorName { get; set; }
        public string icon { get; set; }
        public string issrt { get; set; }
        public string emoticon { get; set; }
        /// <summary>
        /// Every value is required except emoticon, which falls back to a fixed relative path under
        /// Assets/Images/Mood when the caller passes none.
        /// </summary>
        public DubbingAnchorSampleModel(string degree, string desc, string name, string style, string url, string id, string anchorName, string icon, string issrt, string emoticon = "../Assets/Images/Mood/.png")
        {
            this.degree = degree;
            this.desc = desc;
            this.name = name;
            this.style = style;
            this.url = url;
            this.id = id;
            this.anchorName = anchorName;
            this.icon = icon;
            this.issrt = issrt;
            this.emoticon = emoticon;
        }


    }
}
