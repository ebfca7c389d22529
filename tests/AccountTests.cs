using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using welmetix.Api;
using Xunit;

namespace welmetix.Tests
{
    [Collection("server")]
    public class AccountTests
    {
        [Fact]
        public async Task Sms_login_finds_the_user_again_and_reads_an_unpaid_account()
        {
            JObject first = JObject.Parse(await ServerFixture.LogIn("13800000001"));
            Assert.Equal("0", first["status"].ToString());
            Assert.Equal("True", first["isFirstLogin"].ToString());

            JObject account = await RequestApi.getPaymentInfo();
            Assert.Equal("0", account["status"].ToString());
            Assert.Equal(first["userid"].ToString(), account["userid"].ToString());
            Assert.Equal("0", account["vipStatus"].ToString());
            Assert.Equal("0", account["vipendtime"].ToString());

            JObject again = JObject.Parse(await ServerFixture.LogIn("13800000001"));
            Assert.Equal(first["userid"].ToString(), again["userid"].ToString());
            Assert.Equal("False", again["isFirstLogin"].ToString());
        }

        [Fact]
        public async Task Login_with_an_empty_phone_or_a_code_that_was_not_sent_is_refused_with_a_reason()
        {
            foreach (string result in new[] { await ServerFixture.LogIn(""), await ServerFixture.LogIn("13800000004", "0000") })
            {
                JObject refused = JObject.Parse(result);
                Assert.NotEqual("0", refused["status"].ToString());
                Assert.NotEmpty(refused["descinfo"].ToString());
            }
        }

        [Fact]
        public async Task An_unknown_user_has_no_account()
        {
            ServerFixture.SetSetting("userId", "no-such-user");
            JObject account = await RequestApi.getPaymentInfo();
            Assert.NotEqual("0", account["status"].ToString());
        }

        [Fact]
        public async Task Logout_is_answered()
        {
            await ServerFixture.LogIn("13800000002");
            JObject result = await RequestApi.UserLogout();
            Assert.Equal("0", result["status"].ToString());
        }

        [Fact]
        public async Task User_centre_reads_no_bills_and_sends_feedback()
        {
            await ServerFixture.LogIn("13800000003");
            JObject bills = await RequestApi.getBills();
            Assert.Equal("", bills["history"].ToString());

            // As UserInfoView sends it.
            JObject advice = await RequestApi.SendAdvice(new JObject
            {
                { "title", "意见反馈" }, { "type", "" }, { "advice", "希望增加更多模板" }, { "contact", "13800000003" }, { "url", "" },
            });
            Assert.Equal("success", advice["info"].ToString());
        }

        [Fact]
        public async Task Gray_control_gives_the_activity_title()
        {
            JObject result = await RequestApi.GrayControl();
            Assert.NotEmpty(result["ActivityTitle"].ToString());
        }
    }
}
