/*
 * The templates shipped with the program and their categories, as the JSON arrays the view models
 * read. A template's applyType is the sum of the codes of the categories it belongs to; each
 * templateTypeNDatas holds the templates whose applyType includes code N. Covers are placeholder
 * images under /Assets/Images/Template/.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace welmetix.Common
{
    public partial class CommonDate
    {
        private static readonly string templatePrefixUrl = APP.ServiceUrl("https://cdn.templates.example/ppt/");

        private static readonly JArray templates = new JArray(
            Template("101", "商务蓝调汇报.pptx", "1"),
            Template("102", "教学课件通用.pptx", "2"),
            Template("103", "科技未来发布会.pptx", "4"),
            Template("104", "简约白色总结.pptx", "8"),
            Template("105", "清新绿植计划书.pptx", "16"),
            Template("106", "国风水墨述职.pptx", "32"),
            Template("107", "卡通开学班会.pptx", "64"),
            Template("108", "党政红色党课.pptx", "128"),
            Template("109", "医疗健康讲座.pptx", "256"),
            Template("110", "简约商务年终报告.pptx", "9"),
            Template("111", "科技教育培训.pptx", "6"));

        public static string templateDatas = JsonConvert.SerializeObject(templates);

        public static string templateTyps = JsonConvert.SerializeObject(new JArray(
            Type("1", "1", "商务"),
            Type("2", "2", "教育"),
            Type("3", "4", "科技"),
            Type("4", "8", "简约"),
            Type("5", "16", "清新"),
            Type("6", "32", "国风"),
            Type("7", "64", "卡通"),
            Type("8", "128", "党政"),
            Type("9", "256", "医疗")));

        public static string templateType1Datas = TemplatesOfType(1);
        public static string templateType2Datas = TemplatesOfType(2);
        public static string templateType4Datas = TemplatesOfType(4);
        public static string templateType8Datas = TemplatesOfType(8);
        public static string templateType16Datas = TemplatesOfType(16);
        public static string templateType32Datas = TemplatesOfType(32);
        public static string templateType64Datas = TemplatesOfType(64);
        public static string templateType128Datas = TemplatesOfType(128);
        public static string templateType256Datas = TemplatesOfType(256);

        private static JObject Template(string id, string fileName, string applyType)
        {
            string cover = id + ".png";
            return new JObject
            {
                ["id"] = id,
                ["fileName"] = fileName,
                ["cover"] = "/Assets/Images/Template/" + cover,
                ["sizef"] = "16:9",
                ["md5"] = "",
                ["sizey"] = "1920*1080",
                ["applyType"] = applyType,
                ["coverLink"] = templatePrefixUrl + "templates/" + id + "/images/" + cover,
                ["status"] = "1",
                ["appid"] = APP.AppId,
                ["prefixUrl"] = templatePrefixUrl,
                ["downloadUrl"] = templatePrefixUrl + "templates/" + id + "/" + fileName,
            };
        }

        private static JObject Type(string id, string code, string name)
        {
            return new JObject
            {
                ["id"] = id,
                ["parentCode"] = "0",
                ["code"] = code,
                ["power"] = "0",
                ["name"] = name,
                ["status"] = "1",
                ["createTime"] = "2024-01-01 00:00:00",
                ["updateTime"] = "2024-01-01 00:00:00",
            };
        }

        private static string TemplatesOfType(int code)
        {
            return JsonConvert.SerializeObject(new JArray(templates.Where(t => (int.Parse((string)t["applyType"]) & code) != 0)));
        }
    }
}
