/*
 * Posts commands to HTTP endpoints and returns the reply as a JObject. Most methods wrap the
 * caller's param in a Param envelope and encrypt the serialised body. The key is built from the
 * URL's c= value joined with either fixed text or characters of the stored machine id. Replies are
 * decrypted with the same key where the method expects them encrypted. The two streaming methods
 * read the reply line by line and pass each parsed line to one of nine static events picked by a
 * mark string, so handlers must subscribe before the call. Every call creates and disposes its own
 * HttpClient.
 */
using welmetix.Common;
using welmetix.Utils;
using HandyControl.Controls;
using HandyControl.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;
using Encoding = System.Text.Encoding;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Window = System.Windows.Window;

namespace welmetix.Api
{
    /// <summary>
    /// PPT请求接口
    /// </summary>
    public class Request
    {
        private ICallback _callback;

        /// <summary>
        /// Shared static counter, incremented once by each call to request.
        /// </summary>
        public static int i;

        /// <summary>
        /// Uses the requestParam envelope with AES. The key is "winp" + the c= value + every fourth
        /// character of the machine id. The reply's "data" field is decrypted with the same key.
        /// </summary>
        public static async Task<JObject> requestSynth(string requestUrl, string cmd, JObject param)
        {
            JObject paramJsoObj = Param.requestParam(cmd, param);
            HttpClientHandler clientHandler = new HttpClientHandler();
            clientHandler.Proxy = null;
            using HttpClient client = new HttpClient(clientHandler);
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);
            string url = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];

            string _machineId = "";

            string aeskey = "";
            // An empty stored id is replaced by a new 32-hex-digit GUID, which is saved so that
            // later calls reuse it.
            if (UserInfo.GetSettingString("machineId").Length > 0)
            {
                _machineId = UserInfo.GetSettingString("machineId");
            }
            else
            {
                _machineId = Guid.NewGuid().ToString("N");
                UserInfo.UpdateSettingString("machineId", _machineId);
            }

            // Picks indices 0, 4, 8 and onward. A 32-character id gives 8 characters, so with
            // c=doTask the key is "winpdoTask" followed by those 8.
            for (int i = 0; i < _machineId.Length; i += 4)
            {
                aeskey += _machineId[i].ToString();
            }
            var requestCon = AesUtil.Encrypt(requestJsonStr, "winp" + url + aeskey, "");
            StringContent httpContent = new StringContent(requestCon, System.Text.Encoding.UTF8, "application/json");

            //发起post同步请求，并拿到返回值
            var response = await client.PostAsync(requestUrl, httpContent);
            string result = response.Content.ReadAsStringAsync().Result;

            JObject resultJoObj = JObject.Parse(result);
            // The code is compared as text, so a numeric 200 also passes. Replies without a "code"
            // key go straight on to decryption.
            if (resultJoObj.ContainsKey("code") && "200" != resultJoObj["code"].ToString())
            {
                // The server's message is shown in an OK/Cancel box. Whichever button is pressed,
                // the method then completes with null.
                MessageBoxResult dr = System.Windows.MessageBox.Show(resultJoObj["message"].ToString(), "提示", MessageBoxButton.OKCancel);

                if (dr == MessageBoxResult.OK)
                {

                    if (resultJoObj["message"].ToString().Contains("字符") && resultJoObj["message"].ToString().Contains("购买"))
                    {
                        if ("1" == UserInfo.GetSettingString("vipStatus") || "1" == UserInfo.GetSettingString("isinsvip"))
                        {
                            MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
                        }
                    }
                }
                return null;
            }

            // A reply without "data" makes the indexer return null, and ToString then throws.
            string data = resultJoObj["data"].ToString();

            string jsonStr = AesUtil.Decrypt(data, "winp" + url + aeskey, "");

            return JObject.Parse(jsonStr);

        }
        /// <summary>
        /// Uses the requestParamPPT envelope with DES. The key is the c= value + machine-id
        /// characters at indices 3, 7, 11 and 15. The whole reply body is decrypted, not a "data"
        /// field.
        /// </summary>
        public static async Task<JObject> request(string requestUrl, string cmd, JObject param)
        {
            JObject paramJsoObj = Param.requestParamPPT(cmd, param);
            i++;
            HttpClientHandler clientHandler = new HttpClientHandler();
            clientHandler.Proxy = null;
            using HttpClient client = new HttpClient(clientHandler);
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);
            string machineId = UserInfo.GetSettingString("machineId");
            // The stored machine id must be at least 16 characters long. Otherwise indexing throws
            // IndexOutOfRangeException, which includes an empty setting. A 32-character id
            // contributes exactly 4 characters.
            string aeskey = machineId[3].ToString() + machineId[7].ToString() + machineId[11].ToString() + machineId[15].ToString();

            string requestCon = DesUtil.Encrypt(requestJsonStr, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);
            StringContent httpContent = new StringContent(requestCon, System.Text.Encoding.UTF8, "text/html");

            //发起post同步请求，并拿到返回值
            HttpResponseMessage postStr = await client.PostAsync(requestUrl, httpContent);
            string result = postStr.Content.ReadAsStringAsync().Result;
            string json = DesUtil.Decrypt(result, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);

            JObject jsonMessObj = (JObject)JsonConvert.DeserializeObject(json);

            return jsonMessObj;
        }

        /// <summary>
        /// Raised only through OnMyEvent, one event per mark "1" to "9".
        /// </summary>
        public static event MyDelegate MyEvent1;
        public static event MyDelegate MyEvent2;
        public static event MyDelegate MyEvent3;
        public static event MyDelegate MyEvent4;
        public static event MyDelegate MyEvent5;
        public static event MyDelegate MyEvent6;
        public static event MyDelegate MyEvent7;
        public static event MyDelegate MyEvent8;
        public static event MyDelegate MyEvent9;
        /// <summary>
        /// The DES key wraps the c= value in fixed text: c=doTask gives "mydoTaskwi". Only the
        /// reply's "data" field is decrypted.
        /// </summary>
        public static async Task<JObject> requestWorks(string requestUrl, string cmd, JObject param)
        {
            JObject paramJsoObj = Param.requestParam(cmd, param);
            using HttpClient client = new HttpClient();
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);

            string key = "my" + requestUrl.Replace("c=", "|").Split(new[] { '|' })[1].Split(new[] { '&' })[0] + "wi";

            string requestCon = DesUtil.Encrypt(requestJsonStr, key);
            StringContent httpContent = new StringContent(requestCon, System.Text.Encoding.UTF8, "application/json");

            //发起post同步请求，并拿到返回值
            HttpResponseMessage postStr = await client.PostAsync(requestUrl, httpContent);
            string result = postStr.Content.ReadAsStringAsync().Result;
            string data = JObject.Parse(result)["data"].ToString();
            string json = DesUtil.Decrypt(data, key);

            JObject jsonMessObj = (JObject)JsonConvert.DeserializeObject(json);

            return jsonMessObj;
        }


        /// <summary>
        /// The envelope is posted as plain JSON. The method always completes with null. The reply
        /// is parsed only as far as its "message" field, which throws if the body is not a JSON
        /// object.
        /// </summary>
        public static async Task<JObject> requestAdvertisement(string requestUrl, string cmd, JObject param)
        {
            JObject paramJsoObj = Param.requestParam(cmd, param);
            using HttpClient client = new HttpClient();
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);

            StringContent httpContent = new StringContent(requestJsonStr, Encoding.UTF8, "application/json");

            //发起post同步请求，并拿到返回值
            HttpResponseMessage postStr = await client.PostAsync(requestUrl, httpContent);
            string result = postStr.Content.ReadAsStringAsync().Result;
            string message = JObject.Parse(result)["message"].ToString();


            return null;
        }

        /// <summary>
        /// Same key scheme and reply handling as request, but it uses the requestParam envelope. No
        /// time is passed, so the envelope carries the current Unix seconds.
        /// </summary>
        public static async Task<JObject> requestTimeStamp(string requestUrl, string cmd, JObject param)
        {

            JObject paramJsoObj = Param.requestParam(cmd, param);

            HttpClientHandler clientHandler = new HttpClientHandler();
            clientHandler.Proxy = null;
            using HttpClient client = new HttpClient(clientHandler);
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);
            string machineId = UserInfo.GetSettingString("machineId");
            string aeskey = machineId[3].ToString() + machineId[7].ToString() + machineId[11].ToString() + machineId[15].ToString();

            string requestCon = DesUtil.Encrypt(requestJsonStr, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);
            StringContent httpContent = new StringContent(requestCon, System.Text.Encoding.UTF8, "text/html");

            //发起post同步请求，并拿到返回值
            HttpResponseMessage postStr = await client.PostAsync(requestUrl, httpContent);
            string result = postStr.Content.ReadAsStringAsync().Result;
            string json = DesUtil.Decrypt(result, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);

            JObject jsonMessObj = (JObject)JsonConvert.DeserializeObject(json);

            return jsonMessObj;
        }

        /// <summary>
        /// Set when a Request instance is constructed; null when no MainWindow is open.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// The body is DES-encrypted with "sqx" + c= value + "w", so c=doTask gives "sqxdoTaskw".
        /// The reply is parsed as plain JSON, not decrypted.
        /// </summary>
        public static async Task<JObject> ppt(string requestUrl, string cmd, JObject param)
        {
            MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
            try
            {
                JObject paramJsoObj = Param.requestParamPPT(cmd, param);

                string url = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];

                using HttpClient client = new HttpClient();
                string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);

                string requestCon = DesUtil.Encrypt(requestJsonStr, "sqx" + url + "w");

                StringContent httpContent = new StringContent(requestCon, Encoding.UTF8, "application/json");

                HttpResponseMessage postStr = await client.PostAsync(requestUrl, httpContent);
                string result = postStr.Content.ReadAsStringAsync().Result;
                JObject jsonobj = (JObject)JsonConvert.DeserializeObject(result);

                return jsonobj;
            }
            catch (Exception)
            {
                _mainWindow.CloseLoading();
            }
            return null;
        }

        public static async Task<JObject> ppt_stream(string requestUrl, string cmd, JObject param, string mark = "")
        {
            JObject paramJsoObj = Param.requestParamPPT(cmd, param);

            Console.WriteLine(requestUrl);

            string url = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];

            using HttpClient client = new HttpClient();
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);

            string requestCon = DesUtil.Encrypt(requestJsonStr, "sqx" + url + "w");
            StringContent jsonContent = new StringContent(requestCon, System.Text.Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
            request.Content = jsonContent;


            // ResponseHeadersRead lets the body be read as lines arrive instead of after the whole
            // reply has been buffered.
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            using Stream stream = await response.Content.ReadAsStreamAsync();

            using var reader = new StreamReader(stream, Encoding.UTF8);
            string line;
            // For "pptTaskStream" only the first line is read, parsed and returned. Nothing is
            // raised, and the rest of the stream is dropped when the reader is disposed.
            if (cmd == "pptTaskStream")
            {
                line = await reader.ReadLineAsync();
                // Substring(5) drops the first five characters of each line, so "data:{...}"
                // becomes "{...}". A line shorter than five characters throws, and an empty stream
                // gives a null line, which also throws.
                JObject jsonobj1 = (JObject)JsonConvert.DeserializeObject(line.Substring(5));

                return jsonobj1;
            }
            // Blank lines are skipped. Each other line is parsed and raised synchronously through
            // the mark, so a slow handler delays the read of the next line. The method completes
            // with null at end of stream.
            while ((line = await reader.ReadLineAsync()) != null)
            {
                if (line != "")
                {
                    JObject jsonobj1 = (JObject)JsonConvert.DeserializeObject(line.Substring(5));

                    TriggerEvent(jsonobj1, mark);
                }


            }
            return null;
        }


        /// <summary>
        /// Same request and line handling as ppt_stream, but with no single-line branch: every
        /// non-blank line goes to the mark's event.
        /// </summary>
        public static async Task<JObject> ppt_stream_tool(string requestUrl, string cmd, JObject param, string mark = "")
        {
            JObject paramJsoObj = Param.requestParamPPT(cmd, param);
            string url = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];

            using HttpClient client = new HttpClient();
            string requestJsonStr = JsonConvert.SerializeObject(paramJsoObj);

            string requestCon = DesUtil.Encrypt(requestJsonStr, "sqx" + url + "w");
            StringContent jsonContent = new StringContent(requestCon, System.Text.Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
            request.Content = jsonContent;


            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            using Stream stream = await response.Content.ReadAsStreamAsync();

            using var reader = new StreamReader(stream, Encoding.UTF8);
            string line;
            while ((line = await reader.ReadLineAsync()) != null)
            {
                if (line != "")
                {
                    JObject jsonobj1 = (JObject)JsonConvert.DeserializeObject(line.Substring(5));

                    TriggerEvent(jsonobj1, mark);
                }


            }
            return null;
        }


        public static void TriggerEvent(JObject message, string key)
        {
            OnMyEvent(message, key);
        }
        /// <summary>
        /// At most one key matches. A mark of "" or anything outside "1" to "9" raises nothing, and
        /// ?.Invoke skips events that have no subscribers.
        /// </summary>
        public static void OnMyEvent(JObject message, string key)
        {

            if (key == "1")
                MyEvent1?.Invoke(message);
            if (key == "2")
                MyEvent2?.Invoke(message);
            if (key == "3")
                MyEvent3?.Invoke(message);
            if (key == "4")
                MyEvent4?.Invoke(message);
            if (key == "5")
                MyEvent5?.Invoke(message);
            if (key == "6")
                MyEvent6?.Invoke(message);
            if (key == "7")
                MyEvent7?.Invoke(message);
            if (key == "8")
                MyEvent8?.Invoke(message);
            if (key == "9")
                MyEvent9?.Invoke(message);
        }
        public delegate void MyDelegate(JObject message);



        /// <summary>
        /// Posts param as given, with no envelope and no encryption. A reply that is a JSON array
        /// fails the JObject cast with InvalidCastException.
        /// </summary>
        public static async Task<JObject> requestPDF(string requestUrl, string cmd, JObject param)
        {
            HttpClientHandler clientHandler = new HttpClientHandler();
            clientHandler.Proxy = null;
            using HttpClient client = new HttpClient(clientHandler);
            string requestJsonStr = JsonConvert.SerializeObject(param);

            StringContent httpContent = new StringContent(requestJsonStr, System.Text.Encoding.UTF8, "application/json");

            //发起post同步请求，并拿到返回值
            HttpResponseMessage postStr = await client.PostAsync(requestUrl, httpContent);
            string result = postStr.Content.ReadAsStringAsync().Result;

            JObject jsonMessObj = (JObject)JsonConvert.DeserializeObject(result);

            return jsonMessObj;
        }




    }
}
