using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using welmetix.Api;
using welmetix.Common;
using Xunit;

namespace welmetix.Tests
{
    [Collection("server")]
    public class VipTests
    {
        [Fact]
        public async Task Plans_split_the_lifetime_plan_from_the_other_memberships_and_read_the_coupon()
        {
            var model = new VipViewModel();
            await ServerFixture.WaitFor(() => model.VipLifeModels.Count == 1 && model.VipInfoModels.Count == 2 && APP.Coupon != "");

            Assert.Equal("winppt.life", model.VipLifeModels[0].productId);
            Assert.DoesNotContain(model.VipInfoModels, p => p.productId == "winppt.life");
            Assert.All(model.VipInfoModels, p => Assert.Equal("2", p.productType));
            Assert.Equal("30", APP.Coupon);
        }

        [Fact]
        public async Task Each_plan_has_the_index_of_its_own_list()
        {
            // VipView.ClickVip finds the chosen plan again as VipInfoModels[index].
            var model = new VipViewModel();
            await ServerFixture.WaitFor(() => model.VipLifeModels.Count == 1 && model.VipInfoModels.Count == 2);

            Assert.Equal(new[] { 0, 1 }, model.VipInfoModels.Select(p => p.index));
            Assert.Equal(0, model.VipLifeModels[0].index);
        }

        [Fact]
        public async Task An_order_is_recorded_and_stays_unpaid()
        {
            await ServerFixture.LogIn("13800000004");
            // As VipView.ClickPay sends it.
            JObject order = await RequestApi.LianYunOrderPay(new JObject { { "fee", "168" }, { "neednotifyadd", 1 }, { "productName", "winppt.year" } });
            Assert.Equal("0", order["status"].ToString());
            Assert.NotEmpty(order["data"]["wszOrderId"].ToString());
            Assert.Equal("168", order["data"]["dwAmount"].ToString());
            Assert.Equal("winppt.year", order["data"]["wszProductId"].ToString());

            JObject account = await RequestApi.getPaymentInfo();
            Assert.Equal("0", account["vipStatus"].ToString());
        }
    }
}
