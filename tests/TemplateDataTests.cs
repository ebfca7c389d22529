using System;
using System.Collections.Generic;
using System.Linq;
using welmetix.Common;
using welmetix.Models;
using Xunit;

namespace welmetix.Tests
{
    public class TemplateDataTests
    {
        public static IEnumerable<object[]> ViewModels()
        {
            // As WorkSpace, CreateText/CreateOutline/CreateDocument and Template/YearEnd create them.
            yield return new object[] { new Func<object>(() => new CommonViewModel()) };
            yield return new object[] { new Func<object>(() => new CreareDocumentViewModel()) };
            yield return new object[] { new Func<object>(() => new TemplateViewModle()) };
        }

        [Theory]
        [MemberData(nameof(ViewModels))]
        public void Each_category_tab_holds_the_templates_of_its_code(Func<object> create)
        {
            dynamic model = create();
            IList<TemplateModel> all = model.templateList;
            IList<TemplateTypeModel> types = model.templateTypeList;

            Assert.NotEmpty(all);
            Assert.Equal(new[] { "1", "2", "4", "8", "16", "32", "64", "128", "256" }, types.Select(t => t.code));
            Assert.All(all, t => Assert.Equal(t.prefixUrl + "templates/" + t.id + "/" + t.fileName, t.downloadUrl));

            IList<TemplateModel>[] tabs =
            {
                model.templateTypeData1List, model.templateTypeData2List, model.templateTypeData3List,
                model.templateTypeData4List, model.templateTypeData5List, model.templateTypeData6List,
                model.templateTypeData7List, model.templateTypeData8List, model.templateTypeData9List,
            };
            for (int i = 0; i < tabs.Length; i++)
            {
                int code = int.Parse(types[i].code);
                var expected = all.Where(t => (int.Parse(t.applyType) & code) != 0).Select(t => t.id);
                Assert.NotEmpty(tabs[i]);
                Assert.Equal(expected, tabs[i].Select(t => t.id));
            }
        }
    }
}
