/*
 * Adapts two delegates to ICommand so a view can bind a command to an action and an enable check.
 */
using System;
using System.Windows.Input;

namespace welmetix.Common
{
    public class RelayCommandBase : ICommand
    {
        public Action<object> DoExcute { get; set; }

        /// <summary>
        /// 是否可以执行
        /// </summary>
        public Func<object, bool> DoCanExcute { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no predicate set the command reports false, so DoCanExcute must be assigned for
            // the command to be enabled.
            bool ret = DoCanExcute == null ? false : DoCanExcute(parameter);
            return ret;
        }

        public void Execute(object parameter)
        {
            if (DoExcute != null)
            {
                DoExcute(parameter);
            }
        }
    }
}
