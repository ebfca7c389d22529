/*
 * A Label that removes itself from its parent Panel after a delay, using a background thread to
 * wait and the dispatcher to do the removal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

namespace welmetix.Models
{
    public class Toast : Label
    {

        public Toast()
        {
        }

        /// <summary>
        /// 在指定时间后移除
        /// </summary>
        /// <param name="time">时间</param>
        public void SetTimeClose(TimeSpan time)
        {
            // Each call starts a new thread; once the Toast is removed its Parent is null, so
            // later timers skip, and a Toast outside a Panel stays.
            Thread thread = new Thread(() =>
            {
                //先等待指定时间
                Thread.Sleep(time);
                //判断是否有父级
                if (Parent is Panel panel)
                {
                    //在父级中通过UI线程移除自己
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        panel.Children.Remove(this);
                    }));
                }
            })
            { IsBackground = true };
            thread.Start();
        }


    }
}
