/*
 * Builds the JSON envelope that the methods in Request wrap around each command before serialising
 * and posting it. The result holds the command name under "cmd", a "base" object of fixed client
 * fields plus the stored device and user ids, and the caller's own object under "param". There are
 * two variants. requestParam adds a timestamp and a vip tier and repeats the app id at top level.
 * requestParamPPT adds two boolean flags and a token instead. Settings are read on every call, so
 * each envelope reflects whatever is stored at that moment.
 */
using welmetix.Common;
using welmetix.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;

namespace welmetix.Api
{
    public class Param
    {
        /// <summary>
        /// With the default time of "0" the envelope gets the current UTC Unix time in whole
        /// seconds; any other string is sent unchanged.
        /// </summary>
        public static JObject requestParam(string cmd, JObject param, string time = "0")
        {
            JObject paramJObj = new JObject();
            paramJObj.Add("ap", "wifi");
            paramJObj.Add("appid", APP.AppId);
            // The same stored machine id goes under both "d" and "deviceid".
            paramJObj.Add("d", UserInfo.GetSettingString("machineId"));
            paramJObj.Add("deviceid", UserInfo.GetSettingString("machineId"));
            paramJObj.Add("lg", "zh_hans");
            paramJObj.Add("df", APP.Market);
            paramJObj.Add("osid", "win");
            paramJObj.Add("sid", "YOUR_SID");
            paramJObj.Add("apiVersion", "4");
            paramJObj.Add("ua", "HUAWEI|PAR-AL00|PAR-AL00|8.1.0|1080*2218");
            paramJObj.Add("userid", UserInfo.GetSettingString("userid"));
            paramJObj.Add("sha1", "YOUR_SHA1");
            paramJObj.Add("sign", "YOUR_SIGN");
            paramJObj.Add("version", "1.1.0");
            // Convert.ToInt64 on the double rounds to the nearest second rather than truncating.
            paramJObj.Add("timestamp", time == "0" ? Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString() : time);

            // The checks run in order, so "isinsvip" wins when both flags are "1". Only vipStatus
            // "1" gives "0", and anything else gives "-1", including settings that are empty.
            string viptype = string.Empty;
            if ("1" == UserInfo.GetSettingString("isinsvip"))
            {
                viptype = "1";
            }
            else if ("1" == UserInfo.GetSettingString("vipStatus"))
            {
                viptype = "0";
            }
            else
            {
                viptype = "-1";
            }
            paramJObj.Add("viptype", viptype);

            JObject parentObj = new JObject();

            parentObj.Add("cmd", cmd);
            parentObj.Add("base", paramJObj);
            parentObj.Add("param", param);
            // The app id is sent twice: inside "base" and again at top level.
            parentObj.Add("appid", APP.AppId);

            return parentObj;
        }

        /// <summary>
        /// This variant carries no timestamp or viptype and sends apiVersion "1" instead of "4";
        /// "deductGold" and "newFormat" are real JSON booleans, not strings.
        /// </summary>
        public static JObject requestParamPPT(string cmd, JObject param, string time = "0")
        {
            JObject paramJObj = new JObject();
            paramJObj.Add("ap", "wifi");
            paramJObj.Add("appid", APP.AppId);
            paramJObj.Add("deductGold", true);
            paramJObj.Add("deviceid", UserInfo.GetSettingString("machineId"));
            paramJObj.Add("df", APP.Market);
            paramJObj.Add("lg", "zh_hans");
            paramJObj.Add("newFormat", true);
            paramJObj.Add("osid", "win");
            paramJObj.Add("sha1", "YOUR_SHA1");
            paramJObj.Add("sid", "YOUR_SID");
            paramJObj.Add("sign", "YOUR_SIGN");
            paramJObj.Add("token", "YOUR_TOKEN");
            paramJObj.Add("ua", "HUAWEI|PAR-AL00|PAR-AL00|8.1.0|1080*2218");
            paramJObj.Add("userid", UserInfo.GetSettingString("userid"));
            paramJObj.Add("apiVersion", "1");

            JObject parentObj = new JObject();

            parentObj.Add("cmd", cmd);
            parentObj.Add("base", paramJObj);
            parentObj.Add("param", param);
            return parentObj;
        }
    }
}
