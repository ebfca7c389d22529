/*
 * Holds one outline entry whose lowercase title reports changes. The uppercase Title is skipped by
 * JavaScriptSerializer, so serialized output carries only title and level.
 */
using System.Web.Script.Serialization;
using System.ComponentModel;

namespace welmetix.Models
{
    public class PptOutlineModel : INotifyPropertyChanged
    {
        [ScriptIgnore]
        public string Title { get; set; }
        /// <summary>
        /// The setter raises PropertyChanged only when the value differs; setting Title directly
        /// bypasses it.
        /// </summary>
        public string title
        {
            get
            {
                return Title;
            }
            set
            {
                if (Title != value)
                {
                    Title = value;
                    OnPropertyChanged("title");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// level is a plain string without notification.
        /// </summary>
        public string level { get; set; }

        public PptOutlineModel(string title,string level)
        {
            this.title = title;
            this.level = level;
            
        }
    }
}
