using System;
using System.IO;
using Microsoft.Win32;

namespace BRIVERIA.Cloud.Utilities
{
    public static class SimpleReg
    {
        const string INTERNET_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        const string AWS_KEY = @"Software\BRIVERIACloud\WebStorage";
        const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// IE 的 http proxy，沒有啟用時為 null
        /// </summary>
        public static string getHttpProxy()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(INTERNET_SETTINGS))
            {
                // A missing key, or ProxyEnable other than 1, means no proxy is in use.
                if (key == null || Convert.ToInt32(key.GetValue("ProxyEnable", 0)) != 1)
                    return null;

                string proxy = key.GetValue("ProxyServer") as string;
                // A plain "host:port" value applies to every scheme and is returned as is. Only
                // per-scheme lists contain '='.
                if (proxy == null || !proxy.Contains("="))
                    return proxy;

                foreach (string entry in proxy.Split(';'))
                {
                    if (entry.StartsWith("http="))
                        return entry.Substring(5);
                }
                return null;
            }
        }

        public static string getWinAwsVersion()
        {
            return getAwsValue("Version");
        }

        public static string getWinAwsInstallPath()
        {
            string path = getAwsValue("InstallPath");
            // Adds a trailing separator so callers can append a file name, e.g. "/opt/webstorage"
            // becomes "/opt/webstorage/" where the separator is '/'.
            if (path != null && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        public static void setAwsConnectRun(string path)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_KEY))
            {
                // Quoted so a path containing spaces is run as one command at logon. CreateSubKey
                // makes the Run key if it is absent.
                key.SetValue("BriveriaWSConnect", "\"" + path + "\"");
            }
        }

        private static string getAwsValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AWS_KEY))
            {
                // Null when the key is absent or the value is not a string.
                return key == null ? null : key.GetValue(name) as string;
            }
        }
    }
}
