/*
 * Holds one material item exactly as delivered, with sizes, counts and row number all kept as
 * unparsed strings.
 */
namespace welmetix.Models
{
    public class MaterialModel
    {
        public string id { get; set; }
        public string resourceid { get; set; }
        public string filetitle { get; set; }
        public string coverurl { get; set; }
        public string extension { get; set; }
        public string fileize { get; set; }
        public string cateid { get; set; }
        public string pagesize { get; set; }
        public string foldname { get; set; }
        public string prefilesize { get; set; }
        public string filedesc { get; set; }
        public string filename { get; set; }
        /// <summary>
        /// row_number is a string, so sorting on it orders text and puts "10" before "2".
        /// </summary>
        public string row_number { get; set; }

        /// <summary>
        /// All thirteen parameters are strings taken in declaration order, so the compiler cannot
        /// catch swapped arguments such as fileize and prefilesize; callers must keep the order.
        /// </summary>
        public MaterialModel(string id, string resourceid, string filetitle, string coverurl, string extension, string fileize, string cateid, string pagesize, string foldname, string prefilesize, string filedesc, string filename,string row_number)
        {
            this.id = id;
            this.resourceid = resourceid;
            this.filetitle = filetitle;
            this.coverurl = coverurl;
            this.extension = extension;
            this.fileize = fileize;
            this.cateid = cateid;
            this.pagesize = pagesize;
            this.foldname = foldname;
            this.prefilesize = prefilesize;
            this.filedesc = filedesc;
            this.filename = filename;
            this.row_number = row_number;
        }
    }
}
