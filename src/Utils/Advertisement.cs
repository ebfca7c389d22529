/*
 * Reports advertising conversion events (first login, VIP payment, VIP purchase click) to one of
 * two reporting APIs. The API is chosen by the numeric "Market" setting. Market 6 sends through
 * RequestApi.Advertisement with APP.AdvertiseCode attached. Market 7 sends through
 * RequestApi.Advertisement_360 with its own event code and no code field. Any other value sends
 * nothing. GetAdCode has to run before the other methods for the code field to carry the contents
 * of code.txt instead of whatever APP.AdvertiseCode already held. The reporting methods are async
 * void, so callers cannot await them or see their results.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows;
using welmetix.Api;
using welmetix.Common;

namespace welmetix.Utils
{
    public class Advertisement
    {
        /// <summary>
        /// Sends the registration event only when isFirstLogin is exactly the string "True"; the
        /// check is case-sensitive, so "true" sends nothing.
        /// </summary>
        public async static void AdFirstLogin(string isFirstLogin)
        {
            string marketSetting;
            try
            {
                 marketSetting = UserInfo.GetSettingString("Market");


                // Convert.ToInt32 turns a null setting into 0, which matches neither channel.
                // Non-numeric text throws, and the catch below ends the method without reporting.
                int market = Convert.ToInt32(marketSetting);
                //首次登录，同步广告
                if (isFirstLogin == "True")
                {
                    //注册事件
                    JObject jObject1 = new JObject
                {
                    { "click_id", "" },
                    { "eventType", "25" },
                    { "code", APP.AdvertiseCode },
                    { "ip", UserInfo.GetSettingString("ExternalIp").ToString() }
                   
                };
                   
                    // The channel 6 payload carries APP.AdvertiseCode; channel 7 builds a separate
                    // payload below without it.
                    if (market == 6)
                    {                       
                        JObject req = await RequestApi.Advertisement(jObject1);
                    }
                    //360广告：注册事件
                    else if (market == 7)
                    {
                        JObject jObject2 = new JObject
                {
                    { "click_id", "" },
                    { "eventType", "1" },
                    { "ip", UserInfo.GetSettingString("ExternalIp").ToString() }

                };
                        JObject req = await RequestApi.Advertisement_360(jObject2);
                    }
                   
                }

            }
            catch (Exception ex)
            {

            }
        }


        //付费
        public static async void AdVipPay(string vipendtime_old, string svipendtime_old, string fee)
        {
           // The caller must capture the old end times before the purchase and refresh these
           // settings afterwards. A change in either value counts as a completed purchase: an old
           // vipendtime "A" against a current "B" reports, while identical values report nothing.
           string vipendtime = UserInfo.GetSettingString("vipendtime");
           string svipendtime = UserInfo.GetSettingString("svipendtime");
            //如果信息变化，表示购买成功
            if (vipendtime_old!= vipendtime || svipendtime_old != svipendtime )
            {
                //付费事件
                JObject jObject = new JObject
                {
                    { "click_id", "" },
                    { "eventType", "10" },
                    { "fee", fee },
                    { "ip", UserInfo.GetSettingString("ExternalIp").ToString() },
                    { "code", APP.AdvertiseCode }
                };

                // 渠道未设置或不是数字时不上报
                int.TryParse(UserInfo.GetSettingString("Market"), out int market);
                // This method has no try/catch, so an exception from the request is not caught
                // here.
                if (market == 6)
                {
                    
                    JObject req = await RequestApi.Advertisement(jObject);
                }
                //360广告：付费事件
                else if (market == 7)
                {

                    // fee is passed to both channels as the same unchanged string, and trans_id is
                    // sent empty.
                    JObject jObject2 = new JObject
                {
                    { "click_id", "" },
                    { "eventType", "2" },
                    { "trans_id", "" },
                    { "fee", fee },
                    { "ip", UserInfo.GetSettingString("ExternalIp").ToString() }
                };
                    JObject req = await RequestApi.Advertisement_360(jObject2);
                }

            }
            
        }
        //购买会员
        public async static void AdClickVip()
        {
            try
            {
                //点击事件
                JObject jObject = new JObject
                {
                    { "click_id", "" },
                    { "eventType", "7" },
                    { "ip", UserInfo.GetSettingString("ExternalIp").ToString() },
                    { "code", APP.AdvertiseCode }

                };
                // Market is parsed separately in each branch. A non-numeric value throws on the
                // first parse, and the catch ends the method.
                if (Convert.ToInt32(UserInfo.GetSettingString("Market")) == 6)
                {                  

                    JObject req = await RequestApi.Advertisement(jObject); 


                }
                //360广告：广告激活
                else if (Convert.ToInt32(UserInfo.GetSettingString("Market")) == 7)
                {
                    JObject jObject2 = new JObject
                {
                    { "click_id", "" },
                    { "eventType", "4" },
                    { "ip", UserInfo.GetSettingString("ExternalIp").ToString() }

                };

                    JObject req = await RequestApi.Advertisement_360(jObject2); 


                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Reads code.txt relative to the current working directory, not the executable folder. The
        /// whole file text, including any trailing newline, becomes APP.AdvertiseCode. If the file
        /// is missing, the exception is caught and the previous value stays.
        /// </summary>
        public static void GetAdCode()
        {
            try
            {
                StreamReader sr = new StreamReader(".\\code.txt");
                string adcode = sr.ReadToEnd();
                APP.AdvertiseCode = adcode;
                sr.Close();

            }
            catch (Exception ex)
            {

            }
        }
    }
}
