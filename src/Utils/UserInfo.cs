/*
 * Reads and writes appSettings entries in the executable's config file, encrypting values with
 * DesUtil under a fixed key when saving and decrypting them when reading.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace welmetix.Utils
{
    internal class UserInfo
    {
        public static string GetSettingString(string settingName)
        {
            try
            {
                // Missing, empty and undecryptable settings all come back as an empty string, so
                // callers cannot tell them apart.
                string str = ConfigurationManager.AppSettings[settingName];
                if (str == null)
                {
                    return "";
                }
                if ("" == str)
                {
                    return "";
                }
                return DesUtil.Decrypt(str, "CHANGEME");
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// 修改配置
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="valueName"></param>
        public static void UpdateSettingString(string settingName, string valueName)
        {
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // Removing the existing key and then adding it again replaces the stored value.
            if (ConfigurationManager.AppSettings[settingName] != null)
                config.AppSettings.Settings.Remove(settingName);
            string str = DesUtil.Encrypt(valueName, "CHANGEME");
            config.AppSettings.Settings.Add(settingName, str);
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Refreshing the section makes the next ConfigurationManager.AppSettings read return
            // the newly saved value instead of the cached one.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
