using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using welmetix.Api;
using welmetix.Common;
using Xunit;

namespace welmetix.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process on a free loopback port, points APP's service
    /// addresses at it and gives the program a machine id, as App does at start.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private const string ShippedHost = "http://localhost:5080";
        private readonly StandInServer.Server server;

        public string BaseUrl => server.BaseUrl;

        public ServerFixture()
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveWindowType;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer.Server(port);
            server.Start();

            foreach (FieldInfo field in typeof(APP).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)))
            {
                if (field.GetValue(null) is string url && url.StartsWith(ShippedHost))
                {
                    field.SetValue(null, BaseUrl + url.Substring(ShippedHost.Length));
                }
            }
            APP.MachineId = Guid.NewGuid().ToString("N");
            SetSetting("machineId", APP.MachineId);
        }

        /// <summary>
        /// Api.Request holds an unused instance field of type MainWindow, so Mono must know
        /// MainWindow's base class System.Windows.Window before any of Request's static methods
        /// run; WPF is not on Mono, so the tests hand it an empty Window type in its place.
        /// No test calls code that uses a window.
        /// </summary>
        private static Assembly ResolveWindowType(object sender, ResolveEventArgs args)
        {
            if (new AssemblyName(args.Name).Name != "PresentationFramework")
            {
                return null;
            }
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            assembly.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
            return assembly;
        }

        /// <summary>
        /// Writes a setting as the program does (Utils.UserInfo is internal: through reflection).
        /// Mono keeps the configuration it read first and its RefreshSection reloads nothing, so
        /// its cached copy is dropped for the next read to see the file, as on .NET Framework.
        /// </summary>
        public static void SetSetting(string name, string value)
        {
            typeof(APP).Assembly.GetType("welmetix.Utils.UserInfo").GetMethod("UpdateSettingString").Invoke(null, new object[] { name, value });
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(system, null);
        }

        /// <summary>
        /// Signs in by SMS as LoginView does, with the code that the server sends by SMS (it prints
        /// it) or the one given, and keeps the user id as it does.
        /// </summary>
        public static async Task<string> LogIn(string phone, string typedCode = null)
        {
            TextWriter console = Console.Out;
            var sms = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(sms));
            JObject answer;
            try
            {
                answer = await RequestApi.sendAuthCode(new JObject { { "telephone", phone }, { "signname", APP.CompanyZhName } });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Null(answer["authcode"]);
            Match sent = Regex.Match(sms.ToString(), "SMS to " + phone + ": ([0-9]{4})");
            Assert.True(sent.Success);
            JObject result = await RequestApi.thirdPartyLogin(new JObject
            {
                { "name", phone }, { "authname", phone }, { "sex", 0 }, { "authtype", "SMS" }, { "telephone", phone },
                { "authpassword", typedCode ?? sent.Groups[1].Value }, { "authunionid", phone + APP.CompanyName },
            });
            if (result["status"].ToString() == "0")
            {
                SetSetting("userId", result["userid"].ToString());
            }
            return result.ToString();
        }

        /// <summary>Waits for what a view model fills from its async constructor calls.</summary>
        public static async Task WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }
            Assert.True(condition());
        }

        public void Dispose() => server.Dispose();
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
