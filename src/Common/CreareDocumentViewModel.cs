/*
 * Parses template JSON strings from CommonDate into a general template list, a category list and
 * nine per-category template lists at construction time. The one init method has no await, so it
 * finishes inside the constructor and the properties already hold parsed data when construction
 * returns. Nothing reloads them afterwards.
 */
using welmetix.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace welmetix.Common
{
    /// <summary>
    /// Unlike CommonViewModel this class implements no change notification, and Collection&lt;T&gt;
    /// raises no change events, so a view sees whatever the properties hold when it binds.
    /// </summary>
    public class CreareDocumentViewModel
    {
        /// <summary>
        /// Starts empty and is replaced wholesale, not appended to, during construction.
        /// </summary>
        public Collection<TemplateModel> templateList { get; set; } = new Collection<TemplateModel>();

        /// <summary>
        /// 模板分类
        /// </summary>
        public Collection<TemplateTypeModel> templateTypeList { get; set; } = new Collection<TemplateTypeModel>();
        /// <summary>
        /// 模板分类详细数据
        /// </summary>
        public Collection<TemplateModel> templateTypeData1List { get; set; } = new Collection<TemplateModel>();
        /// <summary>
        /// With templateTypeData1List above, these nine lists each take one CommonDate source; the
        /// source numbers are not the list numbers.
        /// </summary>
        public Collection<TemplateModel> templateTypeData2List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData3List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData4List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData5List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData6List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData7List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData8List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData9List { get; set; } = new Collection<TemplateModel>();

        public CreareDocumentViewModel()
        {
            // The only load step; no other member refreshes the data, so a new instance is needed
            // to reparse.
            initSampleTemplateDatas_();
        }
        /// <summary>
        /// 模板
        /// </summary>
        private async void initSampleTemplateDatas_()
        {
            //模板
            var json = CommonDate.templateDatas;
            // Needs a top-level JSON array; any other shape fails this cast, and because the
            // method is async void the exception never reaches the constructor's caller.
            JArray datajson = (JArray)JsonConvert.DeserializeObject(json);
            templateList = datajson.ToObject<Collection<TemplateModel>>();
            //模板分类
            var json1 = CommonDate.templateTyps;
            JArray datajson1 = (JArray)JsonConvert.DeserializeObject(json1);
            templateTypeList = datajson1.ToObject<Collection<TemplateTypeModel>>();
            //模板分类详细数据
            var json2 = CommonDate.templateType1Datas;
            JArray datajson2 = (JArray)JsonConvert.DeserializeObject(json2);
            templateTypeData1List = datajson2.ToObject<Collection<TemplateModel>>();

            var json3 = CommonDate.templateType2Datas;
            JArray datajson3 = (JArray)JsonConvert.DeserializeObject(json3);
            templateTypeData2List = datajson3.ToObject<Collection<TemplateModel>>();

            // From here the source index doubles (4, 8, 16 … 256) while the target number rises by
            // one, e.g. templateType16Datas lands in templateTypeData5List.
            var json4 = CommonDate.templateType4Datas;
            JArray datajson4 = (JArray)JsonConvert.DeserializeObject(json4);
            templateTypeData3List = datajson4.ToObject<Collection<TemplateModel>>();

            var json5 = CommonDate.templateType8Datas;
            JArray datajson5 = (JArray)JsonConvert.DeserializeObject(json5);
            templateTypeData4List = datajson5.ToObject<Collection<TemplateModel>>();

            var json6 = CommonDate.templateType16Datas;
            JArray datajson6 = (JArray)JsonConvert.DeserializeObject(json6);
            templateTypeData5List = datajson6.ToObject<Collection<TemplateModel>>();

            var json7 = CommonDate.templateType32Datas;
            JArray datajson7 = (JArray)JsonConvert.DeserializeObject(json7);
            templateTypeData6List = datajson7.ToObject<Collection<TemplateModel>>();

            var json8 = CommonDate.templateType64Datas;
            JArray datajson8 = (JArray)JsonConvert.DeserializeObject(json8);
            templateTypeData7List = datajson8.ToObject<Collection<TemplateModel>>();

            var json9 = CommonDate.templateType128Datas;
            JArray datajson9 = (JArray)JsonConvert.DeserializeObject(json9);
            templateTypeData8List = datajson9.ToObject<Collection<TemplateModel>>();

            // Last pair: templateType256Datas, the ninth source, fills templateTypeData9List.
            var json10 = CommonDate.templateType256Datas;
            JArray datajson10 = (JArray)JsonConvert.DeserializeObject(json10);
            templateTypeData9List = datajson10.ToObject<Collection<TemplateModel>>();
        }


    }
}
