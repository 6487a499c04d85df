/*
 * Static helpers for the web tier. They sanitise free text, encrypt or decrypt a web.config
 * section in place, map setting names to display aliases, and save a registration code. The config
 * helpers open and save the application's own web.config, while SaveRegisterCode rewrites a
 * separate Web.Registrator.config file.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.Xml;
using System.Web.UI;
using System.Text.RegularExpressions;
using BLL;

namespace ExameAnalysis.WebUtility
{
    public class WebUtility : Page
    {
        public static string InputText(string text, int maxLength)
        {
            // Null text throws here; blank text returns empty.
            text = text.Trim();

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // Truncation happens before tags are stripped and quotes doubled, so the result can
            // end up shorter or longer than maxLength. For example, "abcdefg" with maxLength 5
            // becomes "abcde".
            if (text.Length > maxLength)
                text = text.Substring(0, maxLength);

            // The order matters: whitespace runs collapse first, then br and p tags become
            // newlines, &nbsp; runs become a space, remaining tags are removed, and single quotes
            // are doubled. For example, "a   b<br>c" gives "a b", a newline, then "c".
            text = Regex.Replace(text, "[\\s]{2,}", " ");	//two or more spaces
            text = Regex.Replace(text, "(<[b|B][r|R]/*>)+|(<[p|P](.|\\n)*?>)", "\n");	//<br>
            text = Regex.Replace(text, "(\\s*&[n|N][b|B][s|S][p|P];\\s*)+", " ");	//&nbsp;
            text = Regex.Replace(text, "<(.|\\n)*?>", string.Empty);	//any other tags
            text = text.Replace("'", "''");

            return text;
        }

        public static void ProtectSection(string sectionname, ref string msg)
        {
            // msg is set to success up front and replaced only when the section is missing, so an
            // already encrypted section also reports success without saving.
            msg = "加密成功";
            //打开配置文件并返回Configuration对疏突
            Configuration myConfig = WebConfigurationManager.OpenWebConfiguration(HttpContext.Current.Request.ApplicationPath);
            //返回指定的ConfigurationSection对疏突
            ConfigurationSection mysection = myConfig.GetSection(sectionname);
            if (mysection == null)
            {
                msg = "不存在此配置节";
            }
            if (mysection != null)
            {
                if (!mysection.SectionInformation.IsProtected)
                {
                    mysection.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");//加密指定的配置段
                    myConfig.Save();//保存信息
                }
            }
        }

        public static void UnProtectSection(string sectionname, ref string msg)
        {
            msg = "解密成功";
            //打开配置文件并返回Configuration对疏突
            Configuration myConfig = WebConfigurationManager.OpenWebConfiguration(HttpContext.Current.Request.ApplicationPath);
            //返回指定的ConfigurationSection对疏突
            ConfigurationSection mysection = myConfig.GetSection(sectionname);
            if (mysection == null)
            {
                msg = "不存在此配置节";
            }
            if (mysection != null)
            {
                if (mysection.SectionInformation.IsProtected)
                {
                    mysection.SectionInformation.UnprotectSection();//解密对配置段
                    myConfig.Save();//保存信息
                }
            }
        }

        public static string ReadAlias(string sourceName)
        {
            // An unset key falls back to the key text itself. When IsReplaceNumAndRate is "0", 人数
            // becomes N and 比例 becomes R in whichever string is returned; for example, an unset
            // key 及格人数 returns 及格N.
            string result = ConfigurationManager.AppSettings[sourceName];
            string IsReplaceNumAndRate = WebUtility.ReadAppSettings("IsReplaceNumAndRate");
            if (result == null)
            {
                if (IsReplaceNumAndRate == "0")
                {
                    sourceName = sourceName.Replace("人数", "N");
                    sourceName = sourceName.Replace("比例", "R");
                }
                return sourceName;
            }
            if (IsReplaceNumAndRate == "0")
            {
                result = result.Replace("人数", "N");
                result = result.Replace("比例", "R");
            }
            return result;            
        }

        public static string ReadAppSettings(string key)
        {
            string result = ConfigurationManager.AppSettings[key];
            // Missing keys read as empty, so callers can compare the result without a null check.
            return result == null ? "" : result;
        }


        public static bool SaveRegisterCode(string registercode)
        {
            Common.SoftReg.SoftReg sn = new Common.SoftReg.SoftReg();
            // The code is accepted only when it equals the getRNum value followed by the literal
            // suffix. Only its SHA1 hash is written back to the RegistrationCode entry.
            if ((sn.getRNum() + "wc").Equals(registercode))
            {
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the loader from fetching external entities or DTDs.
                doc.XmlResolver = null;
                doc.Load(HttpContext.Current.Server.MapPath("~/Config/Web.Registrator.config"));
                XmlNode xmlnode = doc.DocumentElement;
                XmlNode xmlnode1 = xmlnode.SelectSingleNode("/RegistratorConfiguration/add[@key='RegistrationCode']");
                xmlnode1.Attributes["value"].Value = Common.Encrypt.EncryptStringHelper.EncryptStringBySHA1(registercode);
                XmlWriterSettings setting = new XmlWriterSettings();
                setting.Indent = true;

                XmlWriter writer = XmlWriter.Create(HttpContext.Current.Server.MapPath("~/Config/Web.Registrator.config"), setting);
                doc.Save(writer);
                writer.Flush();
                writer.Close();

                return true;

            }
            return false;

        }
    }
}
