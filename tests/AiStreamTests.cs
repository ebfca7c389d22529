using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using welmetix.Api;
using Xunit;

namespace welmetix.Tests
{
    [Collection("server")]
    public class AiStreamTests
    {
        /// <summary>Runs a stream call and collects what Request raises as MyEvent{mark}.</summary>
        private static async Task<List<JObject>> Collect(string mark, Func<Task> call)
        {
            var received = new List<JObject>();
            var handler = new Request.MyDelegate(message => received.Add(message));
            var myEvent = typeof(Request).GetEvent("MyEvent" + mark);
            myEvent.AddEventHandler(null, handler);
            try
            {
                await call();
            }
            finally
            {
                myEvent.RemoveEventHandler(null, handler);
            }
            return received;
        }

        private static string UploadedDocument(string text)
        {
            // What the OSS stand-in hands out for an uploaded file: its file:// URI.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(path, text);
            return new Uri(path).ToString();
        }

        public static IEnumerable<object[]> Outlines()
        {
            // mark, the call as the view makes it, the headings expected from its input
            yield return new object[] { "1", new Func<Task>(() => RequestApi.getStreamOutline(new JObject
                {
                    { "coverLink", "" }, { "isDemo", false }, { "mainIdea", "汽车发展史" }, { "outlineId", "" },
                    { "recordId", 0 }, { "templateId", 0 }, { "language", "zh" }, { "sheet", 10 },
                }, "1")), new[] { "1:汽车发展史" } };
            yield return new object[] { "2", new Func<Task>(() => RequestApi.outlinePluginStream(new JObject
                {
                    { "content", "<file>1734567890.txt</file><url>" + UploadedDocument("校园安全教育。防火常识。防溺水须知。") + "</url>" },
                    { "plugins", new JArray("ChatFile") },
                }, "2")), new[] { "1:校园安全教育", "2:防火常识", "2:防溺水须知" } };
            yield return new object[] { "6", new Func<Task>(() => RequestApi.getStreamOutlineByLongText(new JObject
                {
                    { "longText", "新能源汽车正在普及。电池技术不断进步！充电设施日益完善。" },
                }, "6")), new[] { "1:新能源汽车正在普及", "2:电池技术不断进步", "2:充电设施日益完善" } };
            yield return new object[] { "7", new Func<Task>(() => RequestApi.getStreamOutlineByOutline(new JObject
                {
                    { "outlineText", "# 年度计划\n## 目标\n### 销售目标\n- 增长两成\n## 措施" },
                }, "7")), new[] { "1:年度计划", "2:目标", "3:销售目标", "4:增长两成", "2:措施" } };
            yield return new object[] { "9", new Func<Task>(() => RequestApi.getStreamOutlineYearEnd(new JObject
                {
                    { "job", "产品经理" }, { "achievement", "上线三个版本。" }, { "challenge", "人手不足。" },
                    { "experience", "学会取舍。" }, { "prospect", "拓展海外市场。" },
                }, "9")), new[] { "1:产品经理年终工作总结", "2:工作成果", "3:上线三个版本" } };
        }

        [Theory]
        [MemberData(nameof(Outlines))]
        public async Task An_outline_stream_gives_an_id_the_headings_of_its_input_and_a_tree(string mark, Func<Task> call, string[] expected)
        {
            List<JObject> events = await Collect(mark, call);

            Assert.Equal("id", events.First()["type"].ToString());
            Assert.NotEmpty(events.First()["data"].ToString());
            Assert.Equal("tree", events.Last()["type"].ToString());
            List<string> lines = events.Skip(1).Take(events.Count - 2)
                .Select(e => e["data"]["level"] + ":" + e["data"]["text"]).ToList();
            Assert.Equal(expected, lines.Take(expected.Length));
            Assert.All(events, e => Assert.Equal("200", e["code"].ToString()));
        }

        public static IEnumerable<object[]> Chats()
        {
            // PptTools' AI写作 (mark 5) and YearEnd's summary (mark 8), then PptTools' AI改写 (mark 5)
            yield return new object[] { "5", new Func<Task>(() => RequestApi.magicChatStream(new JObject
                {
                    { "content", "" }, { "promptId", "11001" }, { "conditions", new JArray("春天的校园", "樱花", "", "正式", "800") },
                }, "5")), "春天的校园" };
            yield return new object[] { "8", new Func<Task>(() => RequestApi.magicChatStream(new JObject
                {
                    { "promptId", "11372" },
                    { "conditionsMap", new JObject { { "position", "测试工程师" }, { "achievements", "自动化覆盖九成" }, { "challenges", "" }, { "growth", "" }, { "plans", "" } } },
                }, "8")), "自动化覆盖九成" };
            yield return new object[] { "5", new Func<Task>(() => RequestApi.pseudoMaxBd(new JObject
                {
                    { "content", "天气很好。我们去公园。" }, { "intensity", "2" }, { "changeType", 2 },
                }, "5")), "我们去公园" };
        }

        [Theory]
        [MemberData(nameof(Chats))]
        public async Task A_chat_stream_writes_from_its_conditions_and_ends_with_empty_data(string mark, Func<Task> call, string expected)
        {
            List<JObject> events = await Collect(mark, call);

            Assert.True(events.Count > 2);
            Assert.Equal("", events.Last()["data"].ToString());
            Assert.Contains(expected, string.Concat(events.Select(e => e["data"].ToString())));
        }
    }
}
