/*
 * Reads and rewrites single XML nodes chosen by XPath, and maps a short language code to a culture
 * name. Read and updateinfo load the whole file on every call and log then swallow every
 * exception, so callers get an empty result or an unchanged file instead of an error.
 */
using System;
using System.Xml;

namespace SignInHelper
{
    /// <summary>
    /// LanguageAdmin 的摘要说明
    /// </summary>
    public class LanguageAdmin
    {
        public static string _DefaultLanguage;

        /// <summary>
        /// 读取语言Xml文件，采用Dom方式，小文件效率高，大文件效率差
        /// </summary>
        /// <param name="path">Xml文件路径</param>
        /// <param name="node">节点路径</param>
        /// <param name="attribute">属性名，为空时读取节点内容</param>
        /// <returns></returns>
        /// 

        public static string Read(string path, string node, string attribute)
        {
            // Stays empty if anything below fails: a missing file, an XPath matching nothing (xn
            // is null) or an attribute the node lacks.
            string temp = "";
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(path);
                XmlNode xn = xml.SelectSingleNode(node);
                temp = attribute.Equals("") ? xn.InnerText : xn.Attributes[attribute].Value;


            }
            catch (Exception ex)
            {
                SimpleLog_SignIn.Log(ex.Message);
            }
            return temp;
        }
        #region 修改节点内容
        /// <summary>
        /// 修改xml节点内容
        /// </summary>
        public static void updateinfo(string path, string node, String attribute, String value)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(path);
                //修改节点内容
                xml.SelectSingleNode(node).InnerText = value;
                // Reached only when the node was found; otherwise the exception is logged and the
                // file on disk stays as it was.
                xml.Save(path);
            }
            catch (Exception ex)
            {
                SimpleLog_SignIn.Log(ex.Message);
            }
        }
        #endregion
        //语言格式转换
        public static string LanguageMappingTable(string language)
        {
            string temp = "";
            switch (language)
            {
                case "zh":
                    temp = "zh-CN";
                    break;
                case "en":
                    temp = "en-US";
                    break;
                // Every other code, null included, falls back to the Chinese culture, e.g. "fr"
                // gives "zh-CN".
                default:
                    temp = "zh-CN";
                    break;
            }
            return temp;
        }



    }
}
