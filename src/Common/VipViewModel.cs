/*
 * Loads membership products and the current coupon from Api.RequestApi when constructed. Products
 * are sorted, filtered to productType "2" and split into lifetime and other plans, while the
 * coupon price is written to APP.Coupon. Both methods return to the constructor at their first
 * await and finish later.
 */
using welmetix.Models;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Linq;

namespace welmetix.Common
{
    public class VipViewModel
    {
        /// <summary>
        /// 各会员类别
        /// </summary>
        public ObservableCollection<VipInfoModel> VipInfoModels { get; set; } = new ObservableCollection<VipInfoModel>();
        /// <summary>
        ///终生会员
        /// </summary>
        public ObservableCollection<VipInfoModel> VipLifeModels { get; set; } = new ObservableCollection<VipInfoModel>();

        public VipViewModel()
        {
            initVipDatas();
            initCouponDatas();
        }
        /// <summary>
        /// 查询当前优惠券信息
        /// </summary>
        private async void initCouponDatas()
        {
            JObject ret = await welmetix.Api.RequestApi.getCouponInfo();
            if (ret != null)
            {
                JArray coupo = (JArray)ret["coupo"];
                if (coupo != null && coupo.Count > 0)
                {
                    // Only the first coupon's price is kept; a null response or an empty or
                    // missing coupo array leaves APP.Coupon as it was.
                    welmetix.Common.APP.Coupon = coupo[0]["price"].ToString();
                }
            }
        }
        

        /// <summary>
        /// 各会员价格
        /// </summary>
        private async void initVipDatas()
        {
            JObject ret = await Api.RequestApi.queryProductInfo();
            JArray product = (JArray)ret["product"];
            // Quantity is compared as a string, not a number, so "3" sorts ahead of "12" in this
            // descending order.
            JArray products = new JArray(product.OrderByDescending(obj => (string)obj["quantity"]));
            for (int i = 0; i < products.Count; i++)
            {
                JObject jobj = (JObject)products[i];
                if (jobj["productType"].ToString().Equals("2"))
                {
                    // Selection follows the sorted index i, which counts skipped products too, so
                    // if the first product is not type "2" no plan is selected.
                    bool isSelected = false;
                    if (i == 0)
                    {
                        isSelected = true;
                    }
                    int price = Utils.Tools.GetInt(jobj["price"].ToString());
                    int promotionPrice = Utils.Tools.GetInt(jobj["promotionPrice"].ToString());
                    // e.g. price 100 and promotionPrice 68 give priceSaved 32, passed on as the
                    // string "32".
                    int priceSaved = price - promotionPrice;
                    // The lifetime product gets its plain price string, others get it prefixed
                    // with 原价; each list numbers its entries by its own Count, starting from 0.
                    if (jobj["productId"].ToString().Equals("winppt.life"))
                    {
                        VipLifeModels.Add(new VipInfoModel(VipLifeModels.Count, jobj["title"].ToString(), jobj["productId"].ToString(), price + "", promotionPrice + "",
                         jobj["quantity"].ToString(), jobj["subtitle"].ToString(), jobj["productType"].ToString(), isSelected, priceSaved + "", "0"));
                    }
                    else
                    {
                        VipInfoModels.Add(new VipInfoModel(VipInfoModels.Count, jobj["title"].ToString(), jobj["productId"].ToString(), "原价" + price, promotionPrice + "",
                        jobj["quantity"].ToString(), jobj["subtitle"].ToString(), jobj["productType"].ToString(), isSelected, priceSaved + "", "0"));
                    }
                }


            }

        }
    }
}
