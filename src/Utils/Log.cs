/*
 * Appends a timestamp line and then the message to error.log in the application base directory,
 * opening and closing the file on each call.
 */
using System;
using System.IO;
using System.Text;

namespace welmetix.Utils
{
    public class Log
    {
        //log 写入本地文件
        public static void log(string logMessage)
        {
            string fileName = AppDomain.CurrentDomain.BaseDirectory+"error.log";
            StreamWriter sw = new StreamWriter( fileName, true,Encoding.UTF8);
            sw.WriteLine(DateTime.Now);
            sw.WriteLine(logMessage);
            sw.Close();
        }
    }
}
