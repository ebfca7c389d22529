/*
 * Wraps each backend call as a static method that builds a request URL and hands it, with a name
 * string and a JObject of parameters, to one of the Request helpers, returning that helper's task
 * without awaiting or inspecting it. Many methods target BaseUrl_data/api.php with a c value plus
 * Version, TimeStamp, AppId and MachineId from Common.APP. The ppt, format and chat groups instead
 * append c, a fixed v=4 and AppId to ChatUrl, FormatConvertUrl or ChatUrl_. No state is kept
 * between calls, so the class itself imposes no call order.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

#nullable enable

namespace welmetix.Api
{
    /// <summary>
    /// Has no fields, so every call rebuilds its URL from whatever Common.APP holds at that moment.
    /// </summary>
    public class RequestApi
    {

        /// <summary>
        /// 开票记录
        /// </summary>
        public static Task<JObject?> getBills(JObject param = null)
        {
            // Interpolation reads TimeStamp and the other Common.APP values when the method runs,
            // so each call carries the values current then. param defaults to null and is handed
            // to Request.request unchanged. The name passed is the literal GetBills, which differs
            // in case from the method name.
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1030&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "GetBills", param);
        }

        /// <summary>
        /// 申请开票
        /// </summary>
        public static Task<JObject?> SendInvoice(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1138&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            // nameof keeps the passed name in step with the method if it is renamed, whereas
            // methods passing a literal, such as getBills, keep sending the old string.
            return Request.request(url, nameof(SendInvoice), param);
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        public static Task<JObject?> sendAuthCode(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1057&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "SendAuthCode", param);
        }

        /// <summary>
        /// 微信登录二维码
        /// </summary>
        public static Task<JObject?> WxLoginQrcode(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1154&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            // The passed name is a literal that differs from the method name, so renaming the
            // method leaves what Request receives unchanged.
            return Request.request(url, "WxLoginQrcodeV2", param);
        }

        /// <summary>
        /// 扫码登录
        /// </summary>
        public static Task<JObject?> ScanLogin(JObject param)
        {
            // The query string follows BaseUrl_appLogin directly with no /api.php segment, so the
            // whole path comes from that base value.
            var url = $"{Common.APP.BaseUrl_appLogin}?c=1159&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(ScanLogin), param);
        }

        /// <summary>
        /// 获取微信登录状态
        /// </summary>
        public static Task<JObject?> GetWxLoginInfo(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1136&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(GetWxLoginInfo), param);
        }

        /// <summary>
        /// 第三方登录
        /// </summary>
        public static Task<JObject?> thirdPartyLogin(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1090&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "ThirdPartyLogin", param);
        }
        /// <summary>
        /// Builds the same URL and passes the same name as thirdPartyLogin, so for the same param
        /// the two methods make the same Request.request call.
        /// </summary>
        public static Task<JObject?> thirdPartyLogin2(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1090&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "ThirdPartyLogin", param);
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public static Task<JObject?> UserLogout(JObject param = null)
        {
            // As with getBills, param may be omitted, and null reaches Request.request as is.
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1158&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(UserLogout), param);
        }

        /// <summary>
        /// 获取支付信息
        /// </summary>
        public static Task<JObject?> getPaymentInfo(JObject param = null)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1117&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "GetPaymentInfo", param);
        }

        /// <summary>
        /// 微信支付二维码
        /// </summary>
        public static Task<JObject?> getWXPayBarcode(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1097&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            // The passed name is the literal WXPayWin rather than the method name.
            return Request.request(url, "WXPayWin", param);
        }

        /// <summary>
        /// 支付宝支付
        /// </summary>
        public static Task<JObject?> aliPayQRcode(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1143&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "AliPayQRcode", param);
        }

        /// <summary>
        /// 获取产品列表
        /// </summary>
        public static Task<JObject?> queryProductInfo(JObject param = null)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1041&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "QueryProductInfo", param);
        }

        /// <summary>
        /// 优惠券检查
        /// </summary>
        public static Task<JObject?> getCouponInfo(JObject param = null)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1076&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "CouponInfo", param);
        }

        /// <summary>
        /// 视频解析
        /// </summary>
        public static Task<JObject?> VideoParse(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1078&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(VideoParse), param);
        }

        /// <summary>
        /// 启动灰度控制
        /// </summary>
        public static Task<JObject?> GrayControl(JObject param = null)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1017&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(GrayControl), param);
        }

        /// <summary>
        /// 发送反馈建议
        /// </summary>
        public static Task<JObject?> SendAdvice(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1112&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(SendAdvice), param);
        }

        /// <summary>
        /// 广告申请
        /// </summary>
        public static Task<JObject?> Advertisement(JObject param)
        {
            // Sends to the advertisement base URL alone, with no c, version, time, app or device
            // query values, and goes through requestAdvertisement instead of request.
            var url = $"{Common.APP.BaseUrl_advertisement}";
            return Request.requestAdvertisement(url, nameof(Advertisement), param);
        }

        public static Task<JObject?> Advertisement_360(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_advertisement_360}";
            // Follows the same route as Advertisement but uses the 360 base URL and a fixed name
            // literal in place of nameof.
            return Request.requestAdvertisement(url, "drarozo-web", param);
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        public static Task<JObject?> GetTimestamp(JObject param)
        {
            // Keeps the usual api.php query shape, including t, but is routed through
            // Request.requestTimeStamp rather than Request.request.
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1114&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.requestTimeStamp(url, nameof(GetTimestamp), param);
        }



        /// <summary>
        /// ppt
        /// </summary>

        public static Task<JObject> pptOutline(JObject param)
        {
            // The query is appended to ChatUrl with no '?' or '&' of its own, so ChatUrl must
            // already end where a parameter can begin. v is fixed at 4 rather than
            // Common.APP.Version, and no t or d value is sent. The result type is non-nullable
            // JObject, unlike the api.php methods.
            var url = Common.APP.ChatUrl + $"c=1044&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(pptOutline), param);
        }

        public static Task<JObject> creatPptTask(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1045&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(creatPptTask), param);
        }

        public static Task<JObject> pptGenerateFile(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1046&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(pptGenerateFile), param);
        }

        public static Task<JObject> listPptTemplate(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1047&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(listPptTemplate), param);
        }

        public static Task<JObject> listTemplateLabel(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1069&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(listTemplateLabel), param);
        }

        public static Task<JObject> listPptTemplateByClassify(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1072&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(listPptTemplateByClassify), param);
        }

        public static Task<JObject> editPptInfo(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1048&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(editPptInfo), param);
        }

        public static Task<JObject> outlinePlugin(JObject param)
        {
            // Uses the same c value as sendAuthCode, but on ChatUrl rather than BaseUrl_data.
            var url = Common.APP.ChatUrl + $"c=1057&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(outlinePlugin), param);
        }

        public static Task<JObject> editOutline(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1060&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(editOutline), param);
        }

        public static Task<JObject> getStreamOutline(JObject param, string mark)
        {
            // Streaming variants go through ppt_stream and forward the caller's mark along with
            // param. The returned task comes straight from that helper.
            var url = Common.APP.ChatUrl + $"c=1055&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream(url, nameof(getStreamOutline), param, mark);
        }

        public static Task<JObject> pptTaskStream(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1053&v=4&a=" + Common.APP.AppId;
            // Takes no mark from the caller and passes an empty string in its place.
            return Request.ppt_stream(url, nameof(pptTaskStream), param, "");
        }

        public static Task<JObject> outlinePluginStream(JObject param, string mark)
        {
            var url = Common.APP.ChatUrl + $"c=1056&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream(url, nameof(outlinePluginStream), param, mark);
        }

        public static Task<JObject> submitAsyncPptTask(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1078&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(submitAsyncPptTask), param);
        }

        public static Task<JObject> getStreamOutlineByLongText(JObject param, string mark)
        {
            var url = Common.APP.ChatUrl + $"c=1070&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream(url, nameof(getStreamOutlineByLongText), param, mark);
        }

        public static Task<JObject> getStreamOutlineByOutline(JObject param, string mark)
        {
            var url = Common.APP.ChatUrl + $"c=1071&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream(url, nameof(getStreamOutlineByOutline), param, mark);
        }

        public static Task<JObject> uploadLongText(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1083&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(uploadLongText), param);
        }

        public static Task<JObject> getStreamOutlineYearEnd(JObject param, string mark)
        {
            var url = Common.APP.ChatUrl + $"c=1082&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream(url, nameof(getStreamOutlineYearEnd), param, mark);
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        public static Task<JObject> getOfficeSampleType(JObject param = null)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1118&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            // Uses the api.php query shape and Request.request, yet is declared as Task<JObject>
            // like the ppt group.
            return Request.request(url, "GetOfficeSampleType", param);
        }

        /// <summary>
        /// 获取案例
        /// </summary>
        public static Task<JObject> getOfficeSamples(JObject param = null)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1119&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "GetOfficeSamples", param);
        }

        /// <summary>
        /// 获取预览图列表
        /// </summary>
        public static Task<JObject> getOfficeSampleUrl(JObject param)
        {
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1120&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, "GetOfficeSampleUrl", param);
        }


        /// <summary>
        /// format
        /// </summary>
        public static Task<JObject> pdfConvert(JObject param)
        {
            // Format conversions reuse Request.ppt and the v=4 query shape but on
            // FormatConvertUrl. Their c values 1070 to 1074 match ChatUrl ones only in number,
            // since the base URL differs.
            var url = Common.APP.FormatConvertUrl + $"c=1070&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(pdfConvert), param);
        }
        public static Task<JObject> pdfQuery(JObject param)
        {
            var url = Common.APP.FormatConvertUrl + $"c=1071&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(pdfQuery), param);
        }
        public static Task<JObject> pngConvert(JObject param)
        {
            var url = Common.APP.FormatConvertUrl + $"c=1072&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(pngConvert), param);
        }
        public static Task<JObject> wordConvert(JObject param)
        {
            var url = Common.APP.FormatConvertUrl + $"c=1073&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(wordConvert), param);
        }
        public static Task<JObject> wordToImgConvert(JObject param)
        {
            var url = Common.APP.FormatConvertUrl + $"c=1074&v=4&a=" + Common.APP.AppId;
            return Request.ppt(url, nameof(wordToImgConvert), param);
        }

        /// <summary>
        /// AI助手
        /// </summary>
        public static Task<JObject> magicChatStream(JObject param, string mark)
        {
            // Uses ChatUrl_, which is a separate value from ChatUrl, and ppt_stream_tool instead
            // of ppt_stream, forwarding mark in the same way.
            var url = Common.APP.ChatUrl_ + $"c=1038&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream_tool(url, nameof(magicChatStream), param, mark);
        }


        /// <summary>
        /// 伪大模型
        /// </summary>
        public static Task<JObject> pseudoMaxBd(JObject param, string mark)
        {
            // Follows the same route as magicChatStream, differing only in the c value and the
            // passed name.
            var url = Common.APP.ChatUrl_ + $"c=1019&v=4&a=" + Common.APP.AppId;
            return Request.ppt_stream_tool(url, nameof(pseudoMaxBd), param, mark);
        }


        /// <summary>
        /// 一键排版
        /// </summary>
        public static Task<JObject> onePlugin(JObject param)
        {
            var url = Common.APP.ChatUrl + $"c=1066&v=4&a=" + Common.APP.AppId;
            // Non-streaming call on ChatUrl through Request.ppt, built like the other ppt methods.
            return Request.ppt(url, nameof(onePlugin), param);
        }


      /// <summary>
      /// 连连下单
      /// </summary>
        public static Task<JObject?> LianYunOrderPay(JObject param)
        {
            // Returns to the api.php shape with all five query values, and uses nameof for the
            // passed name.
            var url = $"{Common.APP.BaseUrl_data}/api.php?c=1170&v={Common.APP.Version}&t={Common.APP.TimeStamp}&a={Common.APP.AppId}&d={Common.APP.MachineId}";
            return Request.request(url, nameof(LianYunOrderPay), param);
        }
    }
}
