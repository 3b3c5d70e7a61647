using System;
using System.Net.Security;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Drawing;

namespace BRIVERIA.Cloud.Utilities
{
    public class Localization
    {
        static Font font9 = new Font("Cambria", 9.0F);

        static Font font11 = new Font("Cambria", 11.0F);

        static string locale = null;

        static Font defont = null;

        public static Font deFont
        {
            get
            {
                {
                    if (defont != null)
                        return defont;

                    if (Locale == "el_GR" || locale == "ru_RU")
                        defont = font9;
                    else if (locale == "th_TH")
                        defont = font11;
                    else if (locale == "ar_AE")
                        defont = font11;
                }
                return defont;
            }
        }

        public static String Locale
        {
            get
            {
                if (locale != null)
                    return locale;

                try
                {

                    if (locale == "" || locale == null)
                    {
                        locale = (string)(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\International")?.GetValue("AcceptLanguage", "") ?? "");
                        string[] langs = locale.Split(',');
                        if (langs != null && langs.Length > 0)
                            locale = langs[0];

                        if (locale == null || locale.Length == 0)
                            locale = System.Globalization.CultureInfo.InstalledUICulture.Name;
                    }
                    else
                    {
                        locale = locale.Replace("_", "-");
                    }

                    locale = locale.ToLower();
                    if (locale.StartsWith("ar"))
                        locale = "ar_AE";
                    else if (locale.StartsWith("cs"))
                        locale = "cs_CZ";
                    else if (locale.StartsWith("da"))
                        locale = "da_DK";
                    else if (locale.StartsWith("de"))
                        locale = "de_DE";
                    else if (locale.StartsWith("el"))
                        locale = "el_GR";
                    else if (locale.StartsWith("es"))
                        locale = "es_ES";
                    else if (locale.StartsWith("fi"))
                        locale = "fi_FI";
                    else if (locale.StartsWith("fr"))
                        locale = "fr_FR";
                    else if (locale.StartsWith("he"))
                        locale = "he_HE";
                    else if (locale.StartsWith("hu"))
                        locale = "hu_HU";
                    else if (locale.StartsWith("it"))
                        locale = "it_IT";
                    else if (locale.StartsWith("ja"))
                        locale = "ja_JP";
                    else if (locale.StartsWith("ko"))
                        locale = "ko_KR";
                    else if (locale.StartsWith("nb"))
                        locale = "nb_NO";
                    else if (locale.StartsWith("nl"))
                        locale = "nl_NL";
                    else if (locale.StartsWith("pl"))
                        locale = "pl_PL";
                    else if (locale.StartsWith("pt-br"))
                        locale = "pt_BR";
                    else if (locale.StartsWith("pt"))
                        locale = "pt_PT";
                    else if (locale.StartsWith("ru"))
                        locale = "ru_RU";
                    else if (locale.StartsWith("sk"))
                        locale = "sk_SK";
                    else if (locale.StartsWith("sv"))
                        locale = "sv_SE";
                    else if (locale.StartsWith("th"))
                        locale = "th_TH";
                    else if (locale.StartsWith("tr"))
                        locale = "tr_TR";
                    else if (locale.StartsWith("vi"))
                        locale = "vi_VN";
                    else if (locale.StartsWith("en"))
                        locale = "en_US";
                    else if (locale.StartsWith("zh-cn"))
                        locale = "zh_CN";
                    else if (locale.StartsWith("zh-sg"))
                        locale = "zh_CN";
                    else if (locale.StartsWith("zh-tw"))
                        locale = "zh_TW";
                    else if (locale.StartsWith("zh-hk"))
                        locale = "zh_TW";
                    else if (locale.StartsWith("zh-mo"))
                        locale = "zh_TW";
                    else
                        locale = "en_US";



                    return locale;
                }
                catch (Exception) { }

                return "en_US";
            }
        }
    }
}
