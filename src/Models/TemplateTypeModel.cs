/*
 * Holds one template category record; codes, power, status and both times are kept as the strings
 * received.
 */
namespace welmetix.Models
{
    public class TemplateTypeModel
    {
        
        public string id { get; set; }
        public string parentCode { get; set; }
        public string code { get; set; }
        public string power { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public string createTime { get; set; }
        public string updateTime { get; set; }
        /// <summary>
        /// createTime and updateTime are not parsed, so comparing them compares text; all eight
        /// arguments are positional strings in declared order.
        /// </summary>
        public TemplateTypeModel(string id, string parentCode, string code, string power, string name, string status, string createTime,   string updateTime)
        {
            this.id = id;
            this.parentCode = parentCode;
            this.code = code;
            this.power = power;
            this.name = name;
            this.status = status;
            this.createTime=createTime;
            this.updateTime = updateTime;

        }
    }
}
