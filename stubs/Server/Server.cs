// Stand-in for the program's remote services: the data API, the AI/works/tools API, the ads
// endpoints, the web editor page and the files they hand out, on one HttpListener. It speaks the
// wire formats of src/Api/Request.cs (DES-wrapped JSON, plain JSON, "data:" line streams).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using welmetix.Utils;

namespace StandInServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Services services;

        public string BaseUrl { get; }

        public Server(int port)
        {
            BaseUrl = "http://localhost:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            services = new Services(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                string segment = path.Substring(path.LastIndexOf('/') + 1);
                if (path.EndsWith("/api.php"))
                {
                    // Request.request: key = c + machineId[3,7,11,15], machineId from d=.
                    string code = context.Request.QueryString["c"];
                    string machineId = context.Request.QueryString["d"] ?? "";
                    if (machineId.Length < 16)
                    {
                        Send(response, 400, "text/plain", "bad machine id");
                        return;
                    }
                    string key = code + machineId[3] + machineId[7] + machineId[11] + machineId[15];
                    JObject envelope = ReadEnvelope(context.Request, key);
                    if (envelope == null)
                    {
                        Send(response, 400, "text/plain", "bad request");
                        return;
                    }
                    JObject answer = services.Data((string)envelope["cmd"], envelope);
                    Send(response, 200, "text/html", DesUtil.Encrypt(answer.ToString(Formatting.None), key));
                }
                else if (segment.StartsWith("c="))
                {
                    // Request.ppt / ppt_stream / ppt_stream_tool: key = "sqx" + c + "w".
                    string code = segment.Substring(2).Split('&')[0];
                    JObject envelope = ReadEnvelope(context.Request, "sqx" + code + "w");
                    if (envelope == null)
                    {
                        Send(response, 400, "text/plain", "bad request");
                        return;
                    }
                    string cmd = (string)envelope["cmd"];
                    JObject param = envelope["param"] as JObject ?? new JObject();
                    string userId = (string)envelope["base"]?["userid"] ?? "";
                    var stream = services.Stream(cmd, param);
                    if (stream != null)
                    {
                        response.SendChunked = true;
                        response.ContentType = "text/event-stream; charset=utf-8";
                        using (var writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false)))
                        {
                            foreach (JObject item in stream)
                            {
                                writer.Write("data:" + item.ToString(Formatting.None) + "\n\n");
                                writer.Flush();
                                Thread.Sleep(10);
                            }
                        }
                        return;
                    }
                    Send(response, 200, "application/json", services.Chat(cmd, param, userId).ToString(Formatting.None));
                }
                else if (path.StartsWith("/bizad/"))
                {
                    Send(response, 200, "application/json", "{\"message\":\"ok\"}");
                }
                else if (path.TrimEnd('/') == "/newwinppt")
                {
                    Send(response, 200, "text/html", services.EditorPage());
                }
                else
                {
                    byte[] file = services.File(path);
                    if (file == null)
                    {
                        Send(response, 404, "text/plain", "not found");
                        return;
                    }
                    response.ContentType = MimeMapping(path);
                    response.ContentLength64 = file.Length;
                    response.OutputStream.Write(file, 0, file.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex);
                try { Send(response, 500, "text/plain", ex.Message); } catch (Exception) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private static JObject ReadEnvelope(HttpListenerRequest request, string key)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string json = DesUtil.Decrypt(body, key);
            if (json == "error")
            {
                return null;
            }
            try { return JObject.Parse(json); }
            catch (JsonException) { return null; }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static string MimeMapping(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".txt": return "text/plain; charset=utf-8";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }
    }
}
