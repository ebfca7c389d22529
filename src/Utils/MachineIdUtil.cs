using Microsoft.Win32;

namespace welmetix.Utils
{
    /// <summary>
    /// 机器码
    /// </summary>
    public class MachineIdUtil
    {
        //读取系统安装时生成的MachineGuid，读不到时抛出异常（由调用方处理）
        public static string getMNum()
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                return key.GetValue("MachineGuid").ToString();
            }
        }
    }
}
