/*
 * Runs the WPF application's startup: the constructor hooks the Startup event, removes the
 * browser-back key gesture and sets MainWindow as the first window. OnStartup then loads the
 * machine id, sales channel, ad code and public IP. These results go into static fields on APP and
 * into UserInfo settings. After that, base.OnStartup raises Startup, where a named mutex allows
 * only one instance, and a handler logs unhandled UI-thread exceptions.
 */
using welmetix;
using welmetix.Common;
using welmetix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace welmetix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the mutex object stays referenced, and so held, for the life of the
        /// process.
        /// </summary>
        private Mutex mutex;
        public App()
        {
            // WPF raises Startup from inside base.OnStartup, so App_Startup runs after the startup
            // tasks in OnStartup have already begun.
            this.Startup += App_Startup;
            // 清楚浏览器后退快捷键Alt+←
            NavigationCommands.BrowseBack.InputGestures.Clear();
            //主程序入口
            this.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // The out value is true only when this call created the mutex, meaning no other
            // process currently holds the name "welmetix".
            mutex = new Mutex(true, "welmetix", out bool isAppRunning);
            if (!isAppRunning)
            {
                // 如果已存在实例则将其置顶并退出当前实例
                var existingWindow = Application.Current.Windows.Cast<Window>()
                .FirstOrDefault(window => window is MainWindow) as MainWindow;
                if (existingWindow != null)
                {
                    existingWindow.Show();
                }
                // Environment.Exit ends the process at once with code 0, skipping normal
                // Application shutdown.
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// The helpers are async void and are not awaited. GetMachineId and Market contain no
        /// await, so they finish in order before the next call. GetIpAddress returns at its
        /// download await and completes later. The exception handler is attached only after
        /// base.OnStartup, so it covers only exceptions raised after that point.
        /// </summary>
        protected async override void OnStartup(StartupEventArgs e)
        {
            // 加载机器id
            GetMachineId();
            // 渠道
            Market();
            // 广告位
            Advertisement.GetAdCode();
            // 获取公网ip
            GetIpAddress();
            base.OnStartup(e);
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
        }
        private async void GetMachineId()
        {
            // A stored non-empty id is reused, so the id stays the same across runs once saved.
            string machineId = UserInfo.GetSettingString("machineId");
            if (machineId != null && machineId != "")
            {
                APP.MachineId = UserInfo.GetSettingString("machineId");
                return;
            }
            try
            {
                // The raw value is hashed with MD5. Its 16 bytes become 32 lowercase hex
                // characters (for example, byte 0x0A gives "0a"), so the stored id has a fixed
                // length whatever the source string is.
                string newMachineId = MachineIdUtil.getMNum();
                byte[] bytes = Encoding.UTF8.GetBytes(newMachineId);
                MD5 md5 = MD5.Create();
                byte[] md5Bytes = md5.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder();

                // 将每个字节转换为16进制的两位字符，并拼接起来
                for (int i = 0; i < md5Bytes.Length; i++)
                {
                    sb.Append(md5Bytes[i].ToString("x2"));
                }
                newMachineId = sb.ToString();
                APP.MachineId = newMachineId;
                UserInfo.UpdateSettingString("machineId", newMachineId);
            }
            catch
            {
                // If the raw value cannot be produced or hashed, a random GUID in "N" format is
                // used instead. That is also 32 hex digits, and it is saved so later runs reuse it
                // rather than making a new one.
                string newMachineId = Guid.NewGuid().ToString("N");
                APP.MachineId = newMachineId;
                UserInfo.UpdateSettingString("machineId", newMachineId);
            }
        }
        /// <summary>
        /// Setting Handled to true stops WPF from ending the application. The error is written to
        /// the log instead, using the inner exception's source, message and stack trace when one
        /// exists.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                //阻止弹出程序出错提示. 
                e.Handled = true;
                if (e.Exception.InnerException == null)
                {
                    Log.log("（1）发生了一个错误！请联系客服！" + Environment.NewLine + "（2）错误源：" + e.Exception.Source + Environment.NewLine +
                                    "（3）详细信息：" + e.Exception.Message + Environment.NewLine + "（4）报错区域：" + e.Exception.StackTrace);
                }
                else
                {
                    Log.log("（1）发生了一个错误！请联系开发人员！" + Environment.NewLine + "（2）错误源：" + e.Exception.InnerException.Source + Environment.NewLine +
                                    "（3）错误信息：" + e.Exception.Message + Environment.NewLine + "（4）详细信息：" + e.Exception.InnerException.Message
                                    + Environment.NewLine + "（5）报错区域：" + e.Exception.InnerException.StackTrace);
                }
            }
            catch (Exception)
            {
                // Reached only if building or writing the detailed message throws; logging is then
                // tried once more with a fixed text.
                Log.log("程序发生致命错误，将终止，请联系运营商！");
            }
        }
        private async void GetIpAddress()
        {
            try
            {
                WebClient wc = new WebClient();
                // The service returns the caller's public IP as plain text, which is saved under
                // "ExternalIp". Any failure returns quietly without writing the setting.
                string ip = await wc.DownloadStringTaskAsync("http://api.ipify.org");
                UserInfo.UpdateSettingString("ExternalIp",ip);
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Sets APP.Market from a channel code "0" to "7". The code is read from data.json beside
        /// the executable and saved to the "Market" setting. With no file, or when reading or
        /// parsing fails, the saved code is used instead. Example: {"market":"2"} stores "2" and
        /// sets "winHuaWei". A code outside 0–7 leaves APP.Market unchanged.
        /// </summary>
        private async void Market()
        {
            try
            {
                string appDir = AppDomain.CurrentDomain.BaseDirectory;
                // AppDomain.BaseDirectory normally ends with a directory separator, so plain
                // concatenation forms the file path.
                string jsonPath = appDir + @"data.json";
                if (File.Exists(jsonPath))
                {
                    string jsonContet = File.ReadAllText(jsonPath);
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(jsonContet);
                    // A missing "market" key gives a null token, and casting that to string gives
                    // null, which matches none of the codes.
                    string market = (string)jsonObj["market"];
                    UserInfo.UpdateSettingString("Market",market);
                    if ("0" == market)
                    {
                        APP.Market = "win";
                    }
                    else if ("1" == market)
                    {
                        APP.Market = "win360";
                    }
                    else if ("2" == market)
                    {
                        APP.Market = "winHuaWei";
                    }
                    else if ("3" == market)
                    {
                        APP.Market = "winLenovo";
                    }
                    else if ("4" == market)
                    {
                        APP.Market = "winJinShan";
                    }
                    else if ("5" == market)
                    {
                        APP.Market = "winOthers";
                    }
                    else if ("6" == market)
                    {
                        APP.Market = "winBaiDu";
                    }
                    else if ("7" == market)
                    {
                        APP.Market = "winSouGou";
                    }
                }
                else
                {
                    // Without data.json, the code saved by an earlier run that had the file
                    // decides the channel.
                    string market = UserInfo.GetSettingString("Market");
                    if ("" != market && market != null)
                    {
                        if ("0" == market)
                        {
                            APP.Market = "win";
                        }
                        else if ("1" == market)
                        {
                            APP.Market = "win360";
                        }
                        else if ("2" == market)
                        {
                            APP.Market = "winHuaWei";
                        }
                        else if ("3" == market)
                        {
                            APP.Market = "winLenovo";
                        }
                        else if ("4" == market)
                        {
                            APP.Market = "winJinShan";
                        }
                        else if ("5" == market)
                        {
                            APP.Market = "winOthers";
                        }
                        else if ("6" == market)
                        {
                            APP.Market = "winBaiDu";
                        }
                        else if ("7" == market)
                        {
                            APP.Market = "winSouGou";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as malformed JSON are logged, then the same mapping is applied to
                // the saved code, as when the file is absent.
                Log.log(ex.Message);
                // 本地配置
                string market = UserInfo.GetSettingString("Market");
                if ("" != market && market != null)
                {
                    if ("0" == market)
                    {
                        APP.Market = "win";
                    }
                    else if ("1" == market)
                    {
                        APP.Market = "win360";
                    }
                    else if ("2" == market)
                    {
                        APP.Market = "winHuaWei";
                    }
                    else if ("3" == market)
                    {
                        APP.Market = "winLenovo";
                    }
                    else if ("4" == market)
                    {
                        APP.Market = "winJinShan";
                    }
                    else if ("5" == market)
                    {
                        APP.Market = "winOthers";
                    }
                    else if ("6" == market)
                    {
                        APP.Market = "winBaiDu";
                    }
                    else if ("7" == market)
                    {
                        APP.Market = "winSouGou";
                    }
                }
            }
        }
    }
}
