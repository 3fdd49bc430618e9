/*
 * Opens the sign-in dialog that fits the language and returns the signed-in account. Signin first
 * stores the app key, app id, background color and language in static shared state that forms read
 * when they are built, and loads the interface text. It then picks the phone dialog for zh-CN and
 * the e-mail dialog otherwise. The results are read from static fields that are left set when the
 * dialog closes with OK.
 */
using SignInEmail.Forms;
using SignInHelper;
using SignInPhone.Forms;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SignIn
{
    public class LogIn
    {
        /// <summary>
        /// 打开登录窗口
        /// </summary>
        /// <param name="languge">界面默认语言: en / zh</param>
        /// <param name="systemlanguge">自动获取系统语言</param>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <param name="Back">背景颜色</param>
        /// <param name="accountNumber">账号（设置为传出值）</param>
        /// <param name="userId">用户id（设置为传出值）</param>
        /// <param name="head_pic">用户头像（设置为传出值）</param>
        /// <returns>
        /// true : 登录成功
        /// false : 登录失败
        /// </returns>
        public static bool Signin(string languge, string systemlanguge,string appKey,string appId, Color Back,out string accountNumber, out string userId, out string head_pic)
        {
            //只支持中文（zh）和英文（en）两种默认语言
            languge = languge == "zh" ? languge : "en";
            // The outputs are cleared before the try so that every return path, including the
            // catch, leaves them assigned and empty on failure.
            accountNumber = string.Empty;
            userId = string.Empty;
            head_pic = string.Empty;
            try
            {
                // These must be set before any form is created, because forms such as
                // PhoneFormResetPassword read these statics while being built.
                Struct.appKey = appKey;
                Struct.appId = appId;
                Struct.BackgroundColor = Back;
                LanguageAdmin._DefaultLanguage = languge;
                language.GetXMLValue(languge);
                // An empty value falls back to the thread's culture name; only an exact "zh-CN"
                // opens the phone dialog, so "zh-TW", "en-US" or null lead to the e-mail dialog.
                if (systemlanguge == string.Empty)
                    systemlanguge = Thread.CurrentThread.CurrentCulture.Name;
                if (systemlanguge == "zh-CN")
                {
                    using (PhoneFormLogIn form = new PhoneFormLogIn())
                    {
                        //让他始终在第一个窗体的中心弹出
                        form.StartPosition = FormStartPosition.CenterParent;
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            // These statics are expected to be set by the dialog before it returns
                            // OK.
                            accountNumber = Struct.accountNumber;
                            userId = Public.userId;
                            head_pic = Public.head_pic;
                            return true;
                        }
                        return false;
                    }
                }
                else
                {
                    using (EmailFormLogIn form = new EmailFormLogIn())
                    {
                        form.StartPosition = FormStartPosition.CenterParent;
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            accountNumber = Struct.accountNumber;
                            userId = Public.userId;
                            head_pic = Public.head_pic;
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, whether in loading the text or inside the dialog, returns false
                // with the outputs still empty.
                return false;
            }
        }

    }
}
