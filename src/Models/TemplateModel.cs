/*
 * Holds one slide template record, including its cover and download links, md5 and sizes, with
 * every field stored as a string.
 */
namespace welmetix.Models
{
    public class TemplateModel
    {
        public string id { get; set; }
        public string fileName { get; set; }
        public string cover { get; set; }
        public string sizef { get; set; }
        /// <summary>
        /// md5 is stored as given; nothing here computes or checks it.
        /// </summary>
        public string md5 { get; set; }
        public string sizey { get; set; }
        public string applyType { get; set; }
        public string coverLink { get; set; }
        public string status { get; set; }
        public string appid { get; set; }
        public string prefixUrl { get; set; }
        public string downloadUrl { get; set; }
        /// <summary>
        /// Takes twelve positional strings in declaration order; since none is typed, a swapped
        /// sizef and sizey, or cover and coverLink, compiles and only shows up as wrong data.
        /// </summary>
        public TemplateModel(string id,string fileName,string cover,string sizef,string md5,string sizey,string applyType,string coverLink,string status,string appid,string prefixUrl,string downloadUrl)
        {
            this.id = id;
            this.fileName = fileName;
            this.cover = cover;
            this.sizef = sizef;
            this.md5 = md5;
            this.sizey = sizey;
            this.applyType = applyType;
            this.coverLink=coverLink;
            this.status = status;
            this.appid = appid;
            this.prefixUrl= prefixUrl;
            this.downloadUrl= downloadUrl;
        }
    }
}
