/*
 * Gives view models a PropertyChanged event and a helper that raises it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace welmetix.Common
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region 通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propName, so a call from a Title setter raises the event for
        /// "Title".
        /// </summary>
        public void onPropertyChanged([CallerMemberName]string propName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
    }

}
