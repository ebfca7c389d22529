/*
 * Builds a fixed list of ten sample titles and a set of template lists parsed from JSON strings
 * held in CommonDate. The constructor fills sampleList first, then parses each template string and
 * assigns the result to its collection property. Neither init method contains an await, so both
 * run to completion inside the constructor and every property holds its final collection once
 * construction returns.
 */
using welmetix.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace welmetix.Common
{
    /// <summary>
    /// The setters below never call the inherited onPropertyChanged, so assigning a new collection
    /// to any of these properties raises no PropertyChanged event.
    /// </summary>
    public class CommonViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives ten TypeModel entries in a fixed order, numbered 1 to 10; being observable, any
        /// later add would reach a bound view.
        /// </summary>
        public ObservableCollection<TypeModel> sampleList { get; set; } = new ObservableCollection<TypeModel>();



        /// <summary>
        /// The empty instance created here is discarded when initSampleTemplateDatas_ assigns the
        /// parsed collection.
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
        /// Lists 1 to 9 are each filled from a single CommonDate string; the source-to-list pairing
        /// is not by matching number, see the init method.
        /// </summary>
        public Collection<TemplateModel> templateTypeData2List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData3List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData4List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData5List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData6List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData7List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData8List { get; set; } = new Collection<TemplateModel>();
        public Collection<TemplateModel> templateTypeData9List { get; set; } = new Collection<TemplateModel>();
        

        public CommonViewModel()
        {
            // The two init methods touch disjoint properties, so swapping these calls changes
            // nothing visible after construction.
            initSampleTemplateDatas();
            initSampleTemplateDatas_();
        }
        /// <summary>
        /// 各行业模板示例
        /// </summary>
        private async void initSampleTemplateDatas()
        {

            sampleList.Add(new TypeModel(1, "计算机专业毕业答辩"));
            sampleList.Add(new TypeModel(2, "设计师职业生涯规划"));
            sampleList.Add(new TypeModel(3, "自媒体时代的个人职业发展"));
            sampleList.Add(new TypeModel(4, "职业规划大赛"));
            sampleList.Add(new TypeModel(5, "汽车发展史"));
            sampleList.Add(new TypeModel(6, "大学生创新创业计划书"));
            sampleList.Add(new TypeModel(7, "火锅店商业推广策划计划书"));
            sampleList.Add(new TypeModel(8, "建筑专业毕业答辩"));
            sampleList.Add(new TypeModel(9, "学生会述职报告"));
            sampleList.Add(new TypeModel(10, "快消品新媒体营销方案"));
        }
        /// <summary>
        /// 模板
        /// </summary>
        private async void initSampleTemplateDatas_()
        {
            //模板
            var json = CommonDate.templateDatas;
            // The cast requires the string to parse to a top-level JSON array; an object or scalar
            // throws InvalidCastException, and from an async void method that exception goes to
            // the synchronization context rather than back to the constructor's caller.
            JArray datajson = (JArray)JsonConvert.DeserializeObject(json);
            // ToObject builds a new collection by matching each element's JSON properties onto
            // TemplateModel by name.
            templateList = datajson.ToObject<Collection<TemplateModel>>();
            //模板分类
            var json1 = CommonDate.templateTyps;
            JArray datajson1 = (JArray)JsonConvert.DeserializeObject(json1);
            // Categories parse into TemplateTypeModel, a different shape from the template entries
            // above and below.
            templateTypeList = datajson1.ToObject<Collection<TemplateTypeModel>>();
            //模板分类详细数据
            var json2 = CommonDate.templateType1Datas;
            JArray datajson2 = (JArray)JsonConvert.DeserializeObject(json2);
            templateTypeData1List = datajson2.ToObject<Collection<TemplateModel>>();

            var json3 = CommonDate.templateType2Datas;
            JArray datajson3 = (JArray)JsonConvert.DeserializeObject(json3);
            templateTypeData2List = datajson3.ToObject<Collection<TemplateModel>>();

            // Source names double (1, 2, 4, 8 … 256) while target lists count up by one, so
            // templateType4Datas fills templateTypeData3List and templateType256Datas fills
            // templateTypeData9List.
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

            var json10 = CommonDate.templateType256Datas;
            JArray datajson10 = (JArray)JsonConvert.DeserializeObject(json10);
            templateTypeData9List = datajson10.ToObject<Collection<TemplateModel>>();
        }

    }
}
