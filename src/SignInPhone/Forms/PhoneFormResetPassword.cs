/*
 * Drives a phone password-reset dialog: the user types a phone number, asks for an SMS code, then
 * enters the code and a new password twice and submits. Two request structs held in fields collect
 * the input as each text box changes. Both submit handlers sign a struct the same way: they sort
 * its public fields by name, with appKey standing in for signature, hash the result, post every
 * field to Public.urlRegister and read a RegistrationReturn from the JSON reply. A worker thread
 * counts the code button down, and the button's Tag is the flag that blocks new code requests
 * until the countdown ends. The text boxes show gray placeholder text, and each box's Tag marks
 * whether its content is the user's own.
 */
using SignInHelper;
using static SignInHelper.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SignInPhone.Forms
{
    public partial class PhoneFormResetPassword : Form
    {
        /// <summary>
        /// Payload for the reset request; each public field becomes a POST key of the same name, so
        /// adding a field changes both the signed content and the posted form.
        /// </summary>
        private Struct.ResetPassword resetPassword;
        /// <summary>
        /// Payload for the SMS code request, sent the same way; its phone is kept equal to
        /// resetPassword.phone.
        /// </summary>
        private Struct.VerificationCode verificationCode;
        public PhoneFormResetPassword()
        {
            // Set before InitializeComponent so the ApplyResources calls there load resources for
            // the chosen language rather than the system one.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageAdmin._DefaultLanguage);
            InitializeComponent();
            // Replaces the designer's fixed colors with the caller's background color, read from
            // Struct.BackgroundColor.
            BtnGetVerificationCode.FlatAppearance.MouseDownBackColor =
                BtnReturn.FlatAppearance.MouseDownBackColor = BtnSure.BackColor = Struct.BackgroundColor;
            // Init runs after InitializeComponent because it writes to the text boxes, and those
            // writes already fire the wired TextChanged handlers.
            Init();
            ShowInTaskbar = false;
        }
        void Init()
        {
            // These fields are the same for every reset request; phone, code, newPwd, timestamp
            // and signature are filled in later.
            resetPassword = new Struct.ResetPassword();
            resetPassword.signature = "";
            resetPassword.requestType = "User";
            resetPassword.fun = "newEditUserPwd";
            resetPassword.appId = Struct.appId;
            resetPassword.email = "reset.user@mail.example";
            resetPassword.code = "";
            resetPassword.accountType = "1";
            resetPassword.newPwd = "";

            verificationCode = new Struct.VerificationCode();
            verificationCode.signature = "";
            verificationCode.requestType = "User";
            verificationCode.fun = "smsValidate";
            verificationCode.appId = Struct.appId;
            verificationCode.smsType = "2";

            // Each assignment fires its TextChanged handler, so until the user types, phone, code
            // and newPwd hold these placeholder strings.
            TxtPhoneNumber.Text = language.Phone;
            TxtVerificationCode.Text = language.IdentifyingCode;
            TxtPassword.Text = language.Password;
            TxtDuplicatepassword.Text = language.ConfirmPassword;
            TxtPhoneNumber.ForeColor = TxtVerificationCode.ForeColor = TxtPassword.ForeColor = TxtDuplicatepassword.ForeColor = Color.LightGray;
            // Tag "false" means the box still shows its placeholder; Txt_Enter clears a box only
            // in that state.
            TxtPhoneNumber.Tag = TxtVerificationCode.Tag = TxtPassword.Tag = TxtDuplicatepassword.Tag = "false";
        }
        private void CloseWindow_Click(object sender, EventArgs e)
        {
            this.Dispose();
            Close();
        }

        private void TxtPhoneNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace passes through, and any other key outside '0' to '9' is swallowed, so
            // typing can only add digits.
            if (e.KeyChar == '\b')
                return;
            if (e.KeyChar < '0' || e.KeyChar > '9')
            {
                e.Handled = true;
            }
        }

        private void BtnSure_Click(object sender, EventArgs e)
        {
            try
            {
                // The checks run in order, and the first one that fails shows its message and
                // stops; nothing is sent until all of them pass.
                if (!Public.IsPhoneNumber(resetPassword.phone))
                {
                    MessageBox.Show(language.ErrorPhoneNumber);
                    return;
                }
                if (resetPassword.code != TxtVerificationCode.Text || TxtVerificationCode.Tag.ToString() != "true")
                {
                    MessageBox.Show(language.ErrorVerificationCode);
                    return;
                }
                // The length rule counts newPwd, which holds whichever password box changed last;
                // for example, 6 characters pass and 17 fail, and the two boxes must also match
                // exactly.
                if (!(resetPassword.newPwd.Length >= 6 && resetPassword.newPwd.Length <= 16 && TxtPassword.Text == TxtDuplicatepassword.Text))
                {
                    MessageBox.Show(language.ErrorPassword);
                    return;
                }
                if (Public.IsPhoneNumber(TxtPhoneNumber.Text))
                {
                    string url = Public.urlRegister;
                    // The timestamp is set before the field walk so that it is part of the signed
                    // content.
                    resetPassword.timestamp = Public.GettimeStamp(DateTime.Now);
                    IDictionary<string, string> sortedDic = new SortedDictionary<string, string>();
                    // The signature slot is swapped for an appKey entry, so the key is signed but
                    // never posted; a null field value would throw here and end in the catch.
                    foreach (FieldInfo p in resetPassword.GetType().GetFields())
                    {
                        if (p.Name == "signature")
                        {
                            sortedDic.Add("appKey", Struct.appKey);
                        }
                        else
                        {
                            sortedDic.Add(p.Name, p.GetValue(resetPassword).ToString());
                        }
                    }
                    // The signature is written back into the struct before the second walk so that
                    // the posted form carries it.
                    resetPassword.signature = Public.SHA(Public.GetSignContent(sortedDic));
                    NameValueCollection postValues = new NameValueCollection();
                    foreach (FieldInfo p in resetPassword.GetType().GetFields())
                    {
                        postValues.Add(p.Name, p.GetValue(resetPassword).ToString());
                    }

                    // POST请求
                    using WebClient client = new WebClient();
                    client.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                    // UploadValues blocks the UI thread until the reply arrives.
                    byte[] responseArray = client.UploadValues(url, "POST", postValues);
                    string result = Encoding.UTF8.GetString(responseArray);
                    RegistrationReturn registrationReturn = Newtonsoft.Json.JsonConvert.DeserializeObject<RegistrationReturn>(result);
                    // Success is compared after ToLower, so "True" and "true" both count.
                    if (registrationReturn.Success.ToLower() == "true") 
                    {
                        MessageBox.Show(language.SuccessfulRevision);
                        Close();
                    }
                    else
                    {
                        MessageBox.Show(language.ModificationFailed);
                    }

                }
            }
            catch (Exception ex)
            {
                // Network, JSON and null-field failures are logged, and the user is told that the
                // change failed.
                SimpleLog_SignIn.Log(ex.Message);
                MessageBox.Show(language.ModificationFailed);
                return;
            }
        }


        private void BtnGetVerificationCode_Click(object sender, EventArgs e)
        {
            // The phone is checked before the Tag gate, so the format message still shows during
            // the countdown.
            if (!Public.IsPhoneNumber(resetPassword.phone))
            {
                MessageBox.Show(language.PhoneNumber);
                return;
            }
            // Tag is "false" while the countdown thread runs, so clicks in that window do nothing.
            if (BtnGetVerificationCode.Tag.ToString() != "true")
            {
                return;
            }
            try
            {
                // The countdown starts before the request, so the button stays locked for 60
                // seconds even if sending fails.
                Thread thread = new Thread(new ParameterizedThreadStart(Timer)) { IsBackground = true };
                thread.Start(60);
                string url = Public.urlRegister;
                verificationCode.timestamp = Public.GettimeStamp(DateTime.Now);
                IDictionary<string, string> sortedDic = new SortedDictionary<string, string>();
                foreach (FieldInfo p in verificationCode.GetType().GetFields())
                {
                    if (p.Name == "signature")
                    {
                        sortedDic.Add("appKey", Struct.appKey);
                    }
                    else
                    {
                        sortedDic.Add(p.Name, p.GetValue(verificationCode).ToString());
                    }
                }
                verificationCode.signature = Public.SHA(Public.GetSignContent(sortedDic));
                NameValueCollection postValues = new NameValueCollection();
                foreach (FieldInfo p in verificationCode.GetType().GetFields())
                {
                    postValues.Add(p.Name, p.GetValue(verificationCode).ToString());
                }
                // POST请求
                using WebClient client = new WebClient();
                client.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                byte[] responseArray = client.UploadValues(url, "POST", postValues);
                string result = Encoding.UTF8.GetString(responseArray);
                RegistrationReturn registrationReturn = Newtonsoft.Json.JsonConvert.DeserializeObject<RegistrationReturn>(result);

                // A successful send shows nothing because the button is already counting down;
                // otherwise the server's Reason is shown.
                if (registrationReturn.Success.ToLower() == "true")
                {
                }
                else
                {
                    MessageBox.Show(registrationReturn.Reason);
                }
            }
            catch (Exception ex)
            {
                SimpleLog_SignIn.Log(language.SendVerificationCode, ex.Message);
                MessageBox.Show(language.GetVerificationCodeFail);
                return;
            }
        }

        /// <summary>
        /// Both password boxes write the same field, so newPwd always equals the box edited last.
        /// </summary>
        private void TxtPassword_TextChanged(object sender, EventArgs e)
        {
            resetPassword.newPwd = TxtPassword.Text;
        }

        private void TxtDuplicatepassword_TextChanged(object sender, EventArgs e)
        {
            resetPassword.newPwd = TxtDuplicatepassword.Text;
        }

        private void TxtVerificationCode_TextChanged(object sender, EventArgs e)
        {
            resetPassword.code = TxtVerificationCode.Text;
        }

        /// <summary>
        /// Keeps both payloads on the same phone number.
        /// </summary>
        private void TxtPhoneNumber_TextChanged(object sender, EventArgs e)
        {
            verificationCode.phone = resetPassword.phone = TxtPhoneNumber.Text;
        }

        /// <summary>
        /// Runs on its own thread: with time 60 the loop shows 59 first and 0 last and sleeps one
        /// second after each, so about 60 seconds pass before the button is restored.
        /// </summary>
        private void Timer(object time)
        {
            try
            {
                int sec = (int)time;
                BtnGetVerificationCode.Tag = "false";
                while (sec > 0)
                {
                    sec--;
                    // Label updates are passed to the UI thread when they are called from another
                    // thread.
                    if (BtnGetVerificationCode.InvokeRequired)
                    {
                        Action<string> action = x => { BtnGetVerificationCode.Text = x + "秒后重试"; };
                        BtnGetVerificationCode.Invoke(action, sec.ToString());
                    }
                    else
                    {
                        BtnGetVerificationCode.Text = sec.ToString() + "秒后重试";
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                Action act = () =>
                {
                    BtnGetVerificationCode.Text = language.SendVerificationCode;
                    BtnGetVerificationCode.Tag = "true";
                };
                // Text and Tag are restored through the form's Invoke; if that throws, for example
                // after the form has closed, the catch only logs it.
                this.Invoke(act);
            }
            catch (Exception ex)
            {
                SimpleLog_SignIn.Log(ex.Message);
            }
        }

        private void BtnReturn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Txt_Enter(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Convert.ToBoolean turns the "true" or "false" Tag into the placeholder flag: a
            // placeholder is cleared, and user text is kept.
            if (!Convert.ToBoolean(textBox.Tag.ToString()))
                textBox.Text = "";
            textBox.ForeColor = Color.Black;
            if (textBox.Name == "TxtPassword" || textBox.Name == "TxtDuplicatepassword")
            {
                // ForeColor was just set to Black, so a password box always switches to '*' on
                // entering.
                if (textBox.ForeColor == Color.Black)
                    textBox.PasswordChar = '*';
                else
                    textBox.PasswordChar = '\0';
            }
        }

        private void Txt_Leave(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // An empty box gets its placeholder back in gray and its flag reset; any text sets the
            // flag to "true", so the next Enter keeps it.
            if (textBox.Text == "")
            {
                switch (textBox.Name)
                {
                    case "TxtPhoneNumber":
                        textBox.Text = language.Phone;
                        break;
                    case "TxtVerificationCode":
                        textBox.Text = language.IdentifyingCode;
                        break;
                    case "TxtPassword":
                        textBox.Text = language.Password;
                        break;
                    case "TxtDuplicatepassword":
                        textBox.Text = language.ConfirmPassword;
                        break;
                }
                textBox.ForeColor = Color.LightGray;
                textBox.Tag = "false";
            }
            else
            {
                textBox.Tag = "true";
            }

            // A restored placeholder is gray and so shows in clear text, while user text stays
            // Black and masked.
            if (textBox.Name == "TxtPassword" || textBox.Name == "TxtDuplicatepassword")
            {
                if (textBox.ForeColor == Color.Black)
                    textBox.PasswordChar = '*';
                else
                    textBox.PasswordChar = '\0';
            }
        }

    }
}
