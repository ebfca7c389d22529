/*
 * Describes one material category, with a selection flag for the category list.
 */
namespace welmetix.Models
{
    public class MaterialTypeModel
    {
        public string id { get; set; }
        public string cateid { get; set; }
        public string catename { get; set; }
        public string iconurl { get; set; }
        public string orderid { get; set; }
        public string filetype { get; set; }
        /// <summary>
        /// isChecked is a plain auto-property that starts false and raises no change notification,
        /// so toggling it in code does not refresh a bound check box.
        /// </summary>
        public bool isChecked { get; set; } = false;

        public MaterialTypeModel(string id, string cateid, string catename, string iconurl, string orderid, string filetype, bool isChecked = false)
        {
            this.id = id;
            this.cateid = cateid;
            this.catename = catename;
            this.iconurl = iconurl;
            this.orderid = orderid;
            this.filetype = filetype;
            this.isChecked = isChecked;
        }
    }
}
