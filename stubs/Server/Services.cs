// Stand-in for the remote services' logic, with its state in memory. Sign-in, billing (never
// paid), ads, the converter and the AI are plain stand-ins: the AI's outlines and texts are
// computed from what was sent, a conversion answers a copy of its source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Services
    {
        private class User
        {
            public string UserId, Telephone, Sid;
        }

        private class Work
        {
            public string Id, UserId, Name, FileUrl, CreateTime;
            public int TemplateId;
        }

        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        private readonly object sync = new object();
        private readonly string baseUrl;
        private readonly Random random = new Random();
        private readonly Dictionary<string, User> usersByUnionId = new Dictionary<string, User>();
        private readonly Dictionary<string, User> usersById = new Dictionary<string, User>();
        private readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        private readonly Dictionary<string, string> outlines = new Dictionary<string, string>();
        private readonly List<Work> works = new List<Work>();
        private readonly List<JObject> orders = new List<JObject>();
        private readonly List<JObject> advice = new List<JObject>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private int nextId = 10000;

        public Services(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        /// <summary>The data API (Request.request): one answer per cmd.</summary>
        public JObject Data(string cmd, JObject envelope)
        {
            JObject param = envelope["param"] as JObject ?? new JObject();
            string userId = (string)envelope["base"]?["userid"] ?? "";
            lock (sync)
            {
                switch (cmd)
                {
                    case "SendAuthCode":
                        string authcode = random.Next(1000, 10000).ToString();
                        Console.WriteLine("SMS to " + param["telephone"] + ": " + authcode);
                        smsCodes[(string)param["telephone"] ?? ""] = authcode;
                        return new JObject { ["status"] = "0" };
                    case "ThirdPartyLogin":
                        return Login(param);
                    case "WxLoginQrcodeV2":
                        return new JObject { ["status"] = "0", ["ticket"] = Guid.NewGuid().ToString("N"), ["senceid"] = NextId() };
                    case "GetWxLoginInfo":
                        return new JObject { ["status"] = "0", ["openid"] = "", ["unionid"] = "" };
                    case "ScanLogin":
                        return (string)param["type"] == "sceneCreate"
                            ? new JObject { ["status"] = "0", ["data"] = new JObject { ["scene_id"] = NextId() } }
                            : new JObject { ["status"] = "1", ["data"] = new JObject { ["userid"] = "" } };
                    case "UserLogout":
                        if (usersById.TryGetValue(userId, out User leaving))
                        {
                            leaving.Sid = "";
                        }
                        return new JObject { ["status"] = "0" };
                    case "GetPaymentInfo":
                        if (!usersById.TryGetValue(userId, out User user))
                        {
                            return new JObject { ["status"] = "1", ["descinfo"] = "用户不存在" };
                        }
                        return new JObject
                        {
                            ["status"] = "0", ["userid"] = user.UserId, ["telephone"] = user.Telephone,
                            ["vipStatus"] = "0", ["vipendtime"] = "0", ["isinsvip"] = "0", ["svipendtime"] = "0", ["coins"] = 0,
                        };
                    case "GetBills":
                        return new JObject { ["status"] = "0", ["history"] = "" };
                    case "QueryProductInfo":
                        return new JObject { ["status"] = "0", ["product"] = ReadData("products.json")["product"] };
                    case "CouponInfo":
                        return new JObject { ["status"] = "0", ["coupo"] = ReadData("products.json")["coupo"] };
                    case "LianYunOrderPay":
                        // Billing stand-in: the order is recorded and never paid.
                        var order = new JObject
                        {
                            ["wszOrderId"] = "SI" + NextId(), ["dwAmount"] = (string)param["fee"] ?? "0",
                            ["wszUserId"] = userId, ["wszProductId"] = (string)param["productName"] ?? "", ["paid"] = false,
                        };
                        orders.Add(order);
                        return new JObject { ["status"] = "0", ["data"] = order };
                    case "GrayControl":
                        return new JObject { ["status"] = "0", ["ActivityTitle"] = "新用户开通会员立减30元" };
                    case "SendAdvice":
                        advice.Add(param);
                        Console.WriteLine("advice from " + userId + ": " + param);
                        return new JObject { ["status"] = "0", ["info"] = "success" };
                    case "GetOfficeSampleType":
                        return new JObject
                        {
                            ["status"] = "0",
                            ["ppts"] = new JArray(ReadData("samples.json")["types"].Select(t => { t["iconurl"] = baseUrl + "/files/placeholder.png"; return t; })),
                        };
                    case "GetOfficeSamples":
                        return new JObject { ["status"] = "0", ["ppts"] = new JArray(ReadData("samples.json")["samples"].Select((s, i) => Sample((JObject)s, i + 1))) };
                    case "GetOfficeSampleUrl":
                        var sample = ReadData("samples.json")["samples"].First(s => (string)s["resourceid"] == (string)param["fileid"]);
                        return new JObject { ["status"] = "0", ["file"] = new JArray(Sample((JObject)sample, 1)) };
                    default:
                        return new JObject { ["status"] = "1", ["descinfo"] = "unknown cmd " + cmd };
                }
            }
        }

        /// <summary>The outline and chat streams, or null when cmd is not a stream.</summary>
        public IEnumerable<JObject> Stream(string cmd, JObject param)
        {
            List<KeyValuePair<string, int>> outline;
            switch (cmd)
            {
                case "getStreamOutline":
                    outline = OutlineOfTopic((string)param["mainIdea"]);
                    break;
                case "getStreamOutlineByLongText":
                    outline = OutlineOfText((string)param["longText"]);
                    break;
                case "getStreamOutlineByOutline":
                    outline = OutlineOfLines((string)param["outlineText"]);
                    break;
                case "outlinePluginStream":
                    string name = Tag((string)param["content"], "file");
                    string text = IsPlainText(name) ? ReadUrl(Tag((string)param["content"], "url")) : null;
                    outline = text != null ? OutlineOfText(text) : OutlineOfTopic(Path.GetFileNameWithoutExtension(name));
                    break;
                case "getStreamOutlineYearEnd":
                    outline = OutlineOfYear(param);
                    break;
                case "magicChatStream":
                    return ChatStream(ChatText(param));
                case "pseudoMaxBd":
                    return ChatStream("（改写强度" + param["intensity"] + "）" + string.Join("", Sentences((string)param["content"]).Reverse()));
                default:
                    return null;
            }
            string outlineId = Guid.NewGuid().ToString("N");
            lock (sync)
            {
                outlines[outlineId] = string.Join("\n", outline.Select(l => (l.Value == 4 ? "-" : new string('#', l.Value)) + " " + l.Key));
            }
            return new[] { new JObject { ["code"] = "200", ["type"] = "id", ["data"] = outlineId } }
                .Concat(outline.Select(l => new JObject { ["code"] = "200", ["type"] = "stream", ["data"] = new JObject { ["text"] = l.Key, ["level"] = l.Value.ToString() } }))
                .Concat(new[] { new JObject { ["code"] = "200", ["type"] = "tree" } });
        }

        /// <summary>The plain JSON calls of Request.ppt.</summary>
        public JObject Chat(string cmd, JObject param, string userId)
        {
            lock (sync)
            {
                switch (cmd)
                {
                    case "editOutline":
                        outlines[(string)param["outlineId"] ?? ""] = (string)param["markDownStr"];
                        return Ok(null);
                    case "submitAsyncPptTask":
                        string id = NextId();
                        works.Add(new Work
                        {
                            Id = id, UserId = userId, Name = Path.GetFileNameWithoutExtension(Tag((string)param["content"], "file")),
                            FileUrl = baseUrl + "/files/works/" + id + ".pptx", TemplateId = (int?)param["templateId"] ?? 0,
                            CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        });
                        return Ok(null);
                    case "pptGenerateFile":
                        int pageNo = Math.Max(1, (int?)param["pageNo"] ?? 1), pageSize = Math.Max(1, (int?)param["pageSize"] ?? 10);
                        var record = works.Where(w => w.UserId == userId).Reverse().Skip((pageNo - 1) * pageSize).Take(pageSize).Select(WorkRecord);
                        return Ok(new JObject { ["prefixUrl"] = baseUrl + "/files/", ["record"] = new JArray(record) });
                    case "editPptInfo":
                        Work work = works.FirstOrDefault(w => w.Id == (string)param["id"] && w.UserId == userId);
                        if (work == null)
                        {
                            return new JObject { ["code"] = "400", ["message"] = "作品不存在" };
                        }
                        if ((string)param["delFlag"] == "1")
                        {
                            works.Remove(work);
                        }
                        else
                        {
                            work.Name = (string)param["pptName"];
                        }
                        return Ok(null);
                    case "uploadLongText":
                        return Ok(new JObject { ["fileUrl"] = Store("text/" + NextId() + ".txt", Encoding.UTF8.GetBytes((string)param["longText"] ?? "")) });
                    case "onePlugin":
                        string source = (string)param["content"];
                        string text = ReadUrl(source) ?? "";
                        return Ok(new JObject { ["results"] = "文档总结：" + string.Join("", Sentences(text).Take(3)) });
                    case "pdfConvert":
                        return Convert(param, (string)param["type"]);
                    case "wordConvert":
                        return Convert(param, "pdf");
                    case "wordToImgConvert":
                        return Convert(param, "jpg");
                    default:
                        return new JObject { ["code"] = "400", ["message"] = "unknown cmd " + cmd };
                }
            }
        }

        public string EditorPage() => System.IO.File.ReadAllText(Path.Combine(DataDir, "editor.html"));

        /// <summary>Every file URL handed out: stored files, works, templates and material samples.</summary>
        public byte[] File(string path)
        {
            lock (sync)
            {
                if (files.TryGetValue(path, out byte[] stored))
                {
                    return stored;
                }
            }
            string extension = Path.GetExtension(path).ToLowerInvariant();
            bool known = path == "/files/placeholder.png" || path == "/files/placeholder.pptx" || path.StartsWith("/files/works/")
                || path.StartsWith("/ppt/templates/") || path.StartsWith("/material/");
            if (!known)
            {
                return null;
            }
            return System.IO.File.ReadAllBytes(Path.Combine(DataDir, extension == ".png" || extension == ".jpg" ? "placeholder.png" : "placeholder.pptx"));
        }

        private JObject Login(JObject param)
        {
            string telephone = (string)param["telephone"] ?? "";
            string password = (string)param["authpassword"] ?? "";
            string unionId = (string)param["authunionid"] ?? "";
            if (password == "" || unionId == "" || ((string)param["authtype"] == "SMS" && telephone == ""))
            {
                return new JObject { ["status"] = "1", ["descinfo"] = "手机号或密码不能为空" };
            }
            // An SMS login's password is the code sent to that phone, good once.
            if ((string)param["authtype"] == "SMS" && !(smsCodes.TryGetValue(telephone, out string sent) && sent == password && smsCodes.Remove(telephone)))
            {
                return new JObject { ["status"] = "1", ["descinfo"] = "验证码错误" };
            }
            bool isFirstLogin = !usersByUnionId.TryGetValue(unionId, out User user);
            if (isFirstLogin)
            {
                user = new User { UserId = NextId(), Telephone = telephone };
                usersByUnionId[unionId] = user;
                usersById[user.UserId] = user;
            }
            user.Sid = Guid.NewGuid().ToString("N");
            return new JObject
            {
                ["status"] = "0", ["descinfo"] = "ok", ["userid"] = user.UserId, ["sid"] = user.Sid,
                ["telephone"] = user.Telephone, ["isFirstLogin"] = isFirstLogin,
            };
        }

        private JObject Sample(JObject sample, int row)
        {
            string folder = baseUrl + "/material/" + sample["resourceid"];
            sample["coverurl"] = folder + "/cover.png";
            sample["extension"] = "pptx";
            sample["fileize"] = new FileInfo(Path.Combine(DataDir, "placeholder.pptx")).Length.ToString();
            sample["foldname"] = (string)sample["resourceid"];
            sample["row_number"] = row.ToString();
            return sample;
        }

        private JObject WorkRecord(Work w)
        {
            string cover = baseUrl + "/files/placeholder.png";
            var record = new JObject
            {
                ["id"] = w.Id, ["userId"] = w.UserId, ["traceId"] = w.Id, ["templateId"] = w.TemplateId, ["taskId"] = w.Id,
                ["createTime"] = w.CreateTime, ["updateTime"] = w.CreateTime, ["fileUrl"] = w.FileUrl, ["jsonFileUrl"] = "",
                ["coverLink"] = cover, ["status"] = 2, ["delFlag"] = 0, ["outlineId"] = "", ["pptName"] = w.Name,
                ["filePath"] = "works/" + w.Id + ".pptx", ["fileName"] = w.Name + ".pptx", ["jsonFilePath"] = "", ["ossUrl"] = w.FileUrl,
                ["type"] = 0, ["newCoverLink"] = cover, ["appid"] = "winppt", ["mainIdea"] = w.Name, ["cover"] = cover,
            };
            return record;
        }

        private JObject Convert(JObject param, string targetExtension)
        {
            byte[] source = ReadBytes((string)param["url"]);
            if (source == null)
            {
                return new JObject { ["code"] = "400", ["message"] = "文件读取失败" };
            }
            return Ok(Store("convert/" + NextId() + "." + targetExtension, source));
        }

        private string Store(string relativePath, byte[] content)
        {
            files["/files/" + relativePath] = content;
            return baseUrl + "/files/" + relativePath;
        }

        private static JObject Ok(JToken data)
        {
            var answer = new JObject { ["code"] = "200", ["message"] = "success" };
            if (data != null)
            {
                answer["data"] = data;
            }
            return answer;
        }

        private string NextId() => (++nextId).ToString();

        private static JObject ReadData(string name) => JObject.Parse(System.IO.File.ReadAllText(Path.Combine(DataDir, name)));

        private static string Tag(string content, string tag)
        {
            Match m = Regex.Match(content ?? "", "<" + tag + ">(.*?)</" + tag + ">", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : "";
        }

        private static bool IsPlainText(string name) => new[] { ".txt", ".md" }.Contains(Path.GetExtension(name).ToLowerInvariant());

        private byte[] ReadBytes(string url)
        {
            try
            {
                if (url != null && url.StartsWith(baseUrl))
                {
                    return File(new Uri(url).AbsolutePath);
                }
                using (var client = new WebClient())
                {
                    return client.DownloadData(url);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string ReadUrl(string url)
        {
            byte[] bytes = ReadBytes(url);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        private static IEnumerable<string> Sentences(string text)
        {
            return Regex.Matches(text ?? "", @"[^。！？!?\.\r\n]+[。！？!?\.]?").Cast<Match>().Select(m => m.Value.Trim()).Where(s => s.Length > 0);
        }

        private static string Heading(string sentence)
        {
            string heading = sentence.TrimEnd('。', '！', '？', '!', '?', '.');
            return heading.Length > 30 ? heading.Substring(0, 30) : heading;
        }

        private static List<KeyValuePair<string, int>> OutlineOfTopic(string topic)
        {
            var outline = new List<KeyValuePair<string, int>> { Line(topic, 1) };
            foreach (string chapter in new[] { "的背景", "的现状", "的关键问题", "的发展方向" })
            {
                outline.Add(Line(topic + chapter, 2));
                outline.Add(Line(topic + chapter + "概述", 3));
                outline.Add(Line(topic + chapter + "要点", 4));
            }
            return outline;
        }

        private static List<KeyValuePair<string, int>> OutlineOfText(string text)
        {
            List<string> sentences = Sentences(text).ToList();
            var outline = new List<KeyValuePair<string, int>> { Line(Heading(sentences.FirstOrDefault() ?? ""), 1) };
            outline.AddRange(sentences.Skip(1).Select(s => Line(Heading(s), 2)));
            return outline;
        }

        private static List<KeyValuePair<string, int>> OutlineOfLines(string outlineText)
        {
            var outline = new List<KeyValuePair<string, int>>();
            foreach (string raw in (outlineText ?? "").Replace("\r", "").Split('\n'))
            {
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string trimmed = line.TrimStart();
                int level;
                if (trimmed.StartsWith("#"))
                {
                    level = Math.Min(3, trimmed.TakeWhile(c => c == '#').Count());
                }
                else if (trimmed.StartsWith("- ") || trimmed.StartsWith("* "))
                {
                    level = 4;
                }
                else
                {
                    int indent = line.TakeWhile(char.IsWhiteSpace).Sum(c => c == '\t' ? 2 : 1);
                    level = Math.Min(4, 1 + indent / 2);
                }
                outline.Add(Line(trimmed.TrimStart('#', '-', '*', ' '), level));
            }
            return outline;
        }

        private static List<KeyValuePair<string, int>> OutlineOfYear(JObject param)
        {
            var outline = new List<KeyValuePair<string, int>> { Line(param["job"] + "年终工作总结", 1) };
            var sections = new[] { ("achievement", "工作成果"), ("challenge", "挑战与不足"), ("experience", "经验与成长"), ("prospect", "来年规划") };
            foreach (var (field, title) in sections)
            {
                outline.Add(Line(title, 2));
                outline.AddRange(Sentences((string)param[field]).Select(s => Line(Heading(s), 3)));
            }
            return outline;
        }

        private static KeyValuePair<string, int> Line(string text, int level) => new KeyValuePair<string, int>(text, level);

        private static string ChatText(JObject param)
        {
            IEnumerable<string> conditions = param["conditionsMap"] is JObject map
                ? map.Properties().Select(p => (string)p.Value)
                : (param["conditions"] as JArray ?? new JArray()).Select(c => (string)c);
            List<string> given = conditions.Where(c => !string.IsNullOrWhiteSpace(c)).ToList();
            return "关于「" + given.FirstOrDefault() + "」：" + string.Join("；", given.Skip(1)) + (given.Count > 1 ? "。" : "");
        }

        private static IEnumerable<JObject> ChatStream(string text)
        {
            for (int i = 0; i < text.Length; i += 8)
            {
                yield return new JObject { ["code"] = "200", ["data"] = text.Substring(i, Math.Min(8, text.Length - i)) };
            }
            yield return new JObject { ["code"] = "200", ["data"] = "" };
        }
    }
}
