/*
 * Describes one membership offer for a selection list: title, product id, prices, quantity and
 * type, plus a checked state, a new flag and a pay price that notify bindings when they change.
 * Each notifying value lives in an uppercase auto-property and is exposed through a lowercase
 * wrapper that raises PropertyChanged under the lowercase name. Bindings must therefore use
 * isChecked, isNew and payPrice.
 */
using welmetix.Common;
using System.ComponentModel;

namespace welmetix.Models
{
    public class VipInfoModel: INotifyPropertyChanged
    {
        public int index { get; set; }
        public string title { get; set; }
        public string productId { get; set; }
        public string price { get; set; }
        public string promotionPrice { get; set; }
        public string quantity { get; set; }
        public string subtitle { get; set; }
        public string productType { get; set; }
        public bool IsChecked { get; set; } = false;
        /// <summary>
        /// discount has no wrapper, so changes to it never notify.
        /// </summary>
        public string discount { get; set; } = "0";
        public string IsNew { get; set; } = "0";
        public string PayPrice { get; set; }
        
        /// <summary>
        /// The event fires only when the value actually changes; writing IsChecked directly skips
        /// it.
        /// </summary>
        public bool isChecked
        {
            get { return IsChecked; }

            set
            {
                if (IsChecked != value)
                {
                    IsChecked = value;
                    OnPropertyChanged("isChecked");
                }
            }
        }

        public string isNew
        {
            get { return IsNew; }

            set
            {
                if (IsNew != value)
                {
                    IsNew = value;
                    OnPropertyChanged("isNew");
                }
            }
        }

        public string payPrice
        {
            get { return PayPrice; }

            set
            {
                if (PayPrice != value)
                {
                    PayPrice = value;
                    OnPropertyChanged("payPrice");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs through the wrappers, but no handler is attached yet, so construction raises
        /// nothing observable.
        /// </summary>
        public VipInfoModel(int index,string title, string productId, string price, string promotionPrice, string quantity, string subtitle, string productType,bool isChecked = false, string discount ="0", string isNew = "0")
        {
            this.index = index;
            this.title = title;
            this.productId = productId;
            this.price = price;
            this.promotionPrice = promotionPrice;
            this.quantity = quantity;
            this.subtitle = subtitle;
            this.productType = productType;
            this.isChecked = isChecked;
            this.discount = discount;
            this.isNew = isNew;
            // The pay price starts equal to the promotion price, so an offer built with
            // promotionPrice "19.9" shows "19.9" until payPrice is reassigned.
            payPrice = promotionPrice;
        }
    }
}
