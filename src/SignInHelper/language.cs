/*
 * Fills the public static texts of language from SignInLanguge.xml in the application base
 * directory, using the block for one language. GetXMLValue first collects that block's child
 * elements into a name-to-text map, then writes each value into the static field of the same name
 * by reflection. Elements without a field are skipped; fields without an element keep their
 * earlier value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace SignInHelper
{
    public class language
    {
        /// <summary>
        /// Each of these stays null until GetXMLValue finds an element with exactly the same name.
        /// </summary>
        public static string ErrorPhoneNumber;

        public static string ErrorVerificationCode;

        public static string ErrorPassword;

        public static string ErrorUserName;

        public static string SuccessfulRevision;

        public static string SuccessrRegister;

        public static string SuccessfulLogin;

        public static string PhoneNumber;

        public static string SendVerificationCode;

        public static string Account;
        public static string Password;
        public static string ConfirmPassword;
        public static string IdentifyingCode;
        public static string GetVerificationCodeFail;
        public static string RegisteFail;

        public static string ModificationFailed;

        public static string Peea;

        public static string Plsbb;

        public static string Phone;

        public static string RIS;

        #region 从XML动态获取语言切换文本内容，并赋值常量

        //把从配置文件得到的“语言节点对象”赋值给一个新的 xml 对象。

        //遍历所有语言节点，直接把内容赋值给常量
        public static void GetXMLValue(string languge)
        {
            Dictionary<string, string> xmlValues = null;
            try
            {
                XmlDocument xml = new XmlDocument();
                string path = System.AppDomain.CurrentDomain.BaseDirectory + "SignInLanguge.xml";
                xml.Load(path);
                XmlElement lanEle = xml.DocumentElement;
                // languge is an XPath relative to the root element, so it must name a direct
                // child; if none matches, the null result throws and the error is logged with no
                // field changed.
                XmlNodeList rootNode = (lanEle.SelectSingleNode(languge)).ChildNodes;
                xmlValues = new Dictionary<string, string>();
                foreach (XmlNode item in rootNode)
                {
                    // Add throws on a repeated element name, and since fields are written only
                    // after this loop, one duplicate leaves every field unchanged.
                    xmlValues.Add(item.Name, item.InnerText);
                }

                FieldInfo r;
                foreach (var item in xmlValues)
                {
                    Type type = typeof(language);
                    //循环每个变量，进行赋值操作
                    try
                    {
                        r = type.GetFields().FirstOrDefault(f => f.Name == item.Key);
                        // The fields are static, so SetValue ignores its first argument; a key
                        // with no matching field leaves r null, and the exception it causes is
                        // caught so that key is skipped.
                        r.SetValue(item.Key, item.Value); //给变量赋值 即 变量=  xml中的变量值
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                SimpleLog_SignIn.Log(e.Message);
            }
            finally
            {
                if (xmlValues != null)
                    xmlValues.Clear();
            }
        #endregion
        }


    }
}
