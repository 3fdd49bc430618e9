/*
 * Runs a password-reset dialog: the user types an e-mail, requests a code, enters the code and a
 * new password twice, then submits. Text-box handlers copy what is typed into two request objects
 * built by Init, and each box's Tag string ("true"/"false") records whether it holds user input or
 * a grey placeholder. Both buttons sign their request the same way, with fields in a sorted
 * dictionary, appKey in place of signature, and the hash stored into signature, then post all
 * fields as a form to Public.urlRegister. A successful code request starts a background countdown
 * that locks the code button until the UI thread re-enables it.
 */
using SignInHelper;
using static SignInHelper.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SignInEmail.Forms
{
    /// <summary>
    /// 重置密码窗体
    /// </summary>
    public partial class EmailFormResetPassword : Form
    {

        //窗体退出
        private void CloseWindow_Click(object sender, EventArgs e)
        {
            Dispose();
            Close();
        }

        public EmailFormResetPassword()
        {
            // The UI culture must be set before InitializeComponent, because the
            // ComponentResourceManager there reads the current UI culture when it applies
            // localized texts and layouts.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageAdmin._DefaultLanguage);
            InitializeComponent();
            // The chained assignment gives all three controls the shared Struct.BackgroundColor,
            // replacing the red that the designer code sets.
            BtnGetVerificationCode.FlatAppearance.MouseDownBackColor = BtnReturn.FlatAppearance.MouseDownBackColor = BtnSure.BackColor = Struct.BackgroundColor;
            Init();
            ShowInTaskbar = false;
        }
        /// <summary>
        /// Both request objects live for the whole dialog; the TextChanged handlers keep their
        /// email, code and newPwd fields in step with the boxes.
        /// </summary>
        private SignInHelper.Struct.ResetPassword resetPassword;
        private SignInHelper.Struct.MailboxVerification verificationCode;
        private void Init()
        {
            // accountType and fun are fixed for every reset request; timestamp and signature are
            // filled in only at submit time.
            resetPassword = new SignInHelper.Struct.ResetPassword
            {
                signature = "",
                requestType = "User",
                fun = "newEditUserPwd",
                appId = Struct.appId,
                email = "",
                code = "",
                accountType = "2",
                newPwd = "",
                phone = ""
            };
            // event_ is 2 for every code request made from this dialog.
            verificationCode = new SignInHelper.Struct.MailboxVerification
            {
                signature = "",
                requestType = "User",
                fun = "sendEmail",
                appId = Struct.appId,
                event_ = 2
            };
            // Setting these placeholder texts already fires the TextChanged handlers, so email,
            // code and newPwd hold placeholder text until the user edits; the "false" tags below
            // are what let BtnSure_Click reject them.
            TxtPhoneNumber.Text = language.Account;
            TxtVerificationCode.Text = language.IdentifyingCode;
            TxtPassword.Text = language.Password;
            TxtDuplicatepassword.Text = language.ConfirmPassword;
            TxtPhoneNumber.ForeColor = TxtVerificationCode.ForeColor = TxtPassword.ForeColor = TxtDuplicatepassword.ForeColor = Color.LightGray;
            TxtPhoneNumber.Tag = TxtVerificationCode.Tag = TxtPassword.Tag = TxtDuplicatepassword.Tag = "false";
        }


        /// <summary>
        /// 提交重置密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSure_Click(object sender, EventArgs e)
        {
            try
            {
                // Tag becomes "true" only in Txt_Leave when the box is left non-empty, so an
                // e-mail that was typed but never left is refused here.
                if (resetPassword.email.Length < 3 || TxtPhoneNumber.Tag.ToString() != "true")
                {
                    MessageBox.Show(language.Peea);
                    return;
                }
                // The code field mirrors TxtVerificationCode, so the Tag check is what actually
                // rejects the untouched placeholder.
                if (resetPassword.code != TxtVerificationCode.Text || TxtVerificationCode.Tag.ToString() != "true")
                {
                    MessageBox.Show(language.ErrorVerificationCode);
                    return;
                }
                // Lengths 6 through 16 pass, so 5 or 17 characters fail. newPwd takes the text of
                // whichever password box changed last, and the two boxes must also hold the same
                // text.
                if (!(resetPassword.newPwd.Length >= 6 && resetPassword.newPwd.Length <= 16) || TxtPassword.Text != TxtDuplicatepassword.Text)
                {
                    MessageBox.Show(language.Plsbb);
                    return;
                }
                string url = Public.urlRegister;
                // The timestamp is set before signing so that it is part of both the signed
                // content and the posted fields.
                resetPassword.timestamp = Public.GettimeStamp(DateTime.Now);
                IDictionary<string, string> dic = new SortedDictionary<string, string>();
                // Reflection walks every public field. A null field value would throw at ToString
                // and end in the catch below.
                foreach (System.Reflection.FieldInfo field in resetPassword.GetType().GetFields())
                {
                    if (field.Name == "signature")
                    {
                        // The signature field is never signed itself; the app key takes its slot
                        // in the sorted set instead.
                        dic.Add("appKey", Struct.appKey);
                    }
                    else
                    {
                        dic.Add(field.Name, field.GetValue(resetPassword).ToString());
                    }
                }
                resetPassword.signature = Public.SHA(Public.GetSignContent(dic));
                // This second pass runs after signature is set, so the post carries the signature
                // but not appKey.
                NameValueCollection postData = new NameValueCollection();
                foreach (System.Reflection.FieldInfo field in resetPassword.GetType().GetFields())
                {
                    postData.Add(field.Name, field.GetValue(resetPassword).ToString());
                }
                using var webClient = new WebClient();
                webClient.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                // UploadValues sends the fields form-encoded and blocks the UI thread until the
                // server answers.
                byte[] responseArray = webClient.UploadValues(url, "POST", postData);
                var returnValue = Encoding.UTF8.GetString(responseArray);
                RegistrationReturn registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn>(returnValue);
                // The reply's Success text is compared case-insensitively against "true"; a
                // missing Success would throw and reach the catch.
                if (registrationReturn.Success.ToLower() == "true")
                {
                    MessageBox.Show(language.SuccessfulRevision);
                    // The dialog closes only after a successful change; on failure it stays open
                    // so the user can retry.
                    Close();
                }
                else
                {
                    MessageBox.Show(language.ModificationFailed);
                }
            }
            catch (Exception e1)

            {
                // Network or parsing failures are logged, and the user is told that the change
                // failed.
                SimpleLog_SignIn.Log(e1.Message);
                MessageBox.Show(language.ModificationFailed);
            }
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetVerificationCode_Click(object sender, EventArgs e)
        {
            // A code is requested only for a typed e-mail of more than 3 characters, for example 4.
            if (resetPassword.email.Length > 3 && TxtPhoneNumber.Tag.ToString() == "true")
            {
                // While a countdown runs this Tag is "false", and clicks do nothing without any
                // message.
                if (BtnGetVerificationCode.Tag.ToString() == "true")
                {
                    try
                    {
                        string url = Public.urlRegister;
                        verificationCode.timestamp = Public.GettimeStamp(DateTime.Now);
                        IDictionary<string, string> dic = new SortedDictionary<string, string>();
                        foreach (System.Reflection.FieldInfo field in verificationCode.GetType().GetFields())
                        {
                            if (field.Name == "signature")
                            {
                                dic.Add("appKey", Struct.appKey);
                            }
                            else if (field.Name == "event_")
                            {
                                // event is a C# keyword, so the field is named event_ and mapped
                                // back to "event" in both the signed content and the post.
                                dic.Add("event", field.GetValue(verificationCode).ToString());
                            }
                            else
                            {
                                dic.Add(field.Name, field.GetValue(verificationCode).ToString());
                            }

                        }

                        verificationCode.signature = Public.SHA(Public.GetSignContent(dic));
                        NameValueCollection postData = new NameValueCollection();

                        foreach (System.Reflection.FieldInfo field in verificationCode.GetType().GetFields())
                        {
                            //字段名 如果遇到特殊字符 @ 及其他类型字符规则 比如toString（@value）或者toString（$value）的情况请特殊处理
                            if (field.Name == "event_")
                                postData.Add("event", field.GetValue(verificationCode).ToString());
                            else
                                postData.Add(field.Name, field.GetValue(verificationCode).ToString());
                        }
                        using var webClient = new WebClient();
                        webClient.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                        byte[] responseArray = webClient.UploadValues(url, "POST", postData);
                        var returnValue = Encoding.UTF8.GetString(responseArray);
                        RegistrationReturn registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn>(returnValue);
                        if (registrationReturn.Success.ToLower() == "true")
                        {
                            // A background thread does not keep the process alive if the app exits
                            // mid-countdown.
                            Thread t1 = new Thread(new ParameterizedThreadStart(Timer)) { IsBackground = true };
                            // The button is blocked before the countdown starts, so a click
                            // queued meanwhile sends nothing.
                            BtnGetVerificationCode.Tag = "false";
                            t1.Start(60);

                        }
                        else
                        {
                            // Unlike the reset path, the server's own Reason text is shown to the
                            // user here.
                            MessageBox.Show(registrationReturn.Reason);
                        }
                    }
                    catch (Exception e2)
                    {
                        SimpleLog_SignIn.Log(language.SendVerificationCode, e2.Message);
                        MessageBox.Show(language.GetVerificationCodeFail);
                    }
                }
            }
            else
            {
                MessageBox.Show(language.Peea);
            }


        }
        #region 界面 方法对应区域
        /// <summary>
        /// The four Click handlers clear a box only while it still shows its own placeholder, so
        /// typed text is never erased by a click.
        /// </summary>
        private void TxtPhoneNumber_Click(object sender, EventArgs e)
        {
            if (TxtPhoneNumber.Text == language.Account)
            {
                TxtPhoneNumber.Text = "";
            }
        }
        private void TxtPassword_Click(object sender, EventArgs e)
        {
            if (TxtPassword.Text == language.Password)
            {
                TxtPassword.Text = "";
            }
        }
        private void TxtVerificationCode_Click(object sender, EventArgs e)
        {
            if (TxtVerificationCode.Text == language.IdentifyingCode)
            {
                TxtVerificationCode.Text = "";
            }
        }
        private void TxtDuplicatepassword_Click(object sender, EventArgs e)
        {
            if (TxtDuplicatepassword.Text == language.ConfirmPassword)
            {
                TxtDuplicatepassword.Text = "";
            }
        }
        private void TxtPassword_TextChanged(object sender, EventArgs e)
        {
            resetPassword.newPwd = TxtPassword.Text;
        }
        private void TxtDuplicatepassword_TextChanged(object sender, EventArgs e)
        {
            // Both password handlers write the same field, so after typing in the confirm box
            // newPwd equals the confirm text.
            resetPassword.newPwd= TxtDuplicatepassword.Text;
        }
        private void TxtVerificationCode_TextChanged(object sender, EventArgs e)
        {
            resetPassword.code = TxtVerificationCode.Text;
        }
        private void TxtPhoneNumber_TextChanged(object sender, EventArgs e)
        {
            // The one box feeds the email of both requests, so the code request and the reset use
            // the same address.
            verificationCode.email = resetPassword.email = TxtPhoneNumber.Text;
        }
        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="time"></param>
        void Timer(object time)
        {
            try
            {
                // Starting from 60, the loop decrements before each update, so the button shows 59
                // down to 0 with one second between steps, about 60 seconds in all.
                int sec = (int)time;
                BtnGetVerificationCode.Tag = "false";
                while (sec > 0)
                {
                    sec -= 1;
                    // On this worker thread InvokeRequired is true, so the label update is
                    // marshalled to the UI thread through Invoke.
                    if (BtnGetVerificationCode.InvokeRequired)
                    {
                        Action<string> actionDelegate = (x) =>
                        {
                            // language.RIS holds "nn" where the remaining seconds go.
                            BtnGetVerificationCode.Text = language.RIS.Replace("nn", x);
                        };
                        BtnGetVerificationCode.Invoke(actionDelegate, sec.ToString());
                    }
                    else
                    {
                        BtnGetVerificationCode.Text = language.RIS.Replace("nn", sec.ToString());
                    }
                    Thread.Sleep(1000);
                }
                Action action = () =>
                {
                    BtnGetVerificationCode.Text = language.SendVerificationCode;
                    BtnGetVerificationCode.Tag = "true";
                };
                // Reset runs on the UI thread; if the form is gone by then, Invoke throws and the
                // catch only logs it.
                this.Invoke(action);
            }
            catch (Exception e1)

            {
                SimpleLog_SignIn.Log(e1.Message);
            }
        }
        #endregion


        private void BtnReturn_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 输入框enter事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_Enter(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            // A "false" Tag means the box shows a placeholder, so it is emptied before the user
            // types.
            if (!Convert.ToBoolean(txt.Tag.ToString()))
            {
                txt.Text = "";
            }
            txt.ForeColor = Color.Black;
            if (txt.Name == "TxtPassword" || txt.Name == "TxtDuplicatepassword")
            {
                // The colour was just set to black, so entering a password box always turns
                // masking on.
                if (txt.ForeColor == Color.Black)
                    txt.PasswordChar = '*';
                else
                    txt.PasswordChar = '\0';
            }
        }
        /// <summary>
        /// 输入框leave事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_Leave(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            // An empty box gets its placeholder back in grey with Tag "false", and setting that
            // text also writes the placeholder into the request field through TextChanged.
            if (txt.Text == "")
            {
                switch (txt.Name)
                {
                    case "TxtPhoneNumber":
                        txt.Text = language.Account;
                        break;
                    case "TxtVerificationCode":
                        txt.Text = language.IdentifyingCode;
                        break;
                    case "TxtPassword":
                        txt.Text = language.Password;
                        break;
                    case "TxtDuplicatepassword":
                        txt.Text = language.ConfirmPassword;
                        break;
                }
                txt.ForeColor = Color.LightGray;
                txt.Tag = "false";

            }
            else
            {
                txt.Tag = "true";
            }
            if (txt.Name == "TxtPassword" || txt.Name == "TxtDuplicatepassword")
            {
                // Grey placeholder text stays readable without masking, while black user text in a
                // password box is masked.
                if (txt.ForeColor == Color.Black)
                    txt.PasswordChar = '*';
                else
                    txt.PasswordChar = '\0';
            }
        }
    }
}
