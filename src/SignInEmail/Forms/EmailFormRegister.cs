/*
 * Runs an e-mail registration dialog whose text boxes show localized placeholder text and, through
 * their TextChanged handlers, copy what is typed into a register request and a code request held
 * in fields. Each box's Tag records whether it holds user input ("true") or a placeholder
 * ("false"), and Txt_Enter and Txt_Leave swap placeholders in and out while keeping that flag.
 * Getting a code and registering sign their request the same way: fields are sorted into a
 * dictionary with appKey in place of signature and hashed. Every field is then posted as a form to
 * Public.urlRegister and the JSON reply is read. After a code is sent, a background thread counts
 * the button down for 60 seconds and blocks repeat sends through the button's Tag.
 */
using System;
using System.Net;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using SignInHelper;
using static SignInHelper.Json;
using Newtonsoft.Json;

namespace SignInEmail.Forms
{
    public partial class EmailFormRegister : Form
    {
        /// <summary>
        /// Request body for the register call; its public fields become both the signed content and
        /// the posted form fields, so adding a field changes what is signed and sent.
        /// </summary>
        Struct.Register register;
        /// <summary>
        /// Request body for sending the code; after Init only its email field changes, through
        /// TxtPhoneNumber_TextChanged.
        /// </summary>
        Struct.MailboxVerification verificationCode;

        public EmailFormRegister()
        {
            // Set before InitializeComponent so that ApplyResources in the designer code loads
            // texts and layout for the chosen language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageAdmin._DefaultLanguage);
            InitializeComponent();
            // Chained assignment: all three colours take Struct.BackgroundColor, replacing the
            // designer colours.
            BtnGetVerificationCode.FlatAppearance.MouseDownBackColor = BtnReturn.FlatAppearance.MouseDownBackColor = BtnRegister.BackColor = Struct.BackgroundColor;
            this.ShowInTaskbar = false;

            Init();
        }

        /// <summary>
        /// Fills both requests with fixed values, then puts placeholders into the boxes. Setting
        /// those texts fires the TextChanged handlers, so register.email starts as the account
        /// placeholder and register.password ends as the confirm-password placeholder, the last one
        /// set; the Tag checks in the click handlers keep such values from being sent.
        /// </summary>
        private void Init()
        {
            //register
            register = new Struct.Register();
            register.signature = "";
            register.requestType = "User";
            register.fun = "newestRegister";
            register.appId = Struct.appId;
            register.userName = "";
            register.userType = 1;
            register.password = "";
            register.phone = "";
            register.address = "";
            register.email = "";
            register.thirdType = "1";
            register.code = "";
            register.ip = "";
            register.head_pic = "";
            register.accountType = 2;
            register.province = "";
            register.city = "";
            register.trade = "";
            register.customTrade = "";
            register.source = 4;

            //verificationCode
            verificationCode = new Struct.MailboxVerification();
            verificationCode.signature = "";
            verificationCode.requestType = "User";
            verificationCode.fun = "sendEmail";
            verificationCode.appId = Struct.appId;
            verificationCode.event_ = 1;
            
            TxtPhoneNumber.Text = language.Account;
            TxtVerificationCode.Text = language.IdentifyingCode;
            TxtPassword.Text = language.Password;
            TxtDuplicatepassword.Text = language.ConfirmPassword;
            TxtPhoneNumber.ForeColor = TxtVerificationCode.ForeColor = TxtPassword.ForeColor = TxtDuplicatepassword.ForeColor = Color.LightGray;
            TxtPhoneNumber.Tag = TxtVerificationCode.Tag = TxtPassword.Tag = TxtDuplicatepassword.Tag = "false";
        }

        private void CloseWindow_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void TxtPhoneNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace passes. Otherwise only '0' to '9' are let through.
            if (e.KeyChar != '\b')
            {
                if (e.KeyChar < '0' || e.KeyChar > '9') e.Handled = true;
            }
        }
        private void BtnRegister_Click(object sender, EventArgs e)
        {
            if (register.email.Length < 3 || TxtPhoneNumber.Tag.ToString() != "true") { MessageBox.Show(language.Peea); return; }
            // The password must be 6 to 16 characters and both boxes must hold the same text; for
            // example "abc123" typed twice passes, while "abc12" fails on length.
            if (register.password.Length < 6 || register.password.Length > 16 || TxtPassword.Text != TxtDuplicatepassword.Text) { MessageBox.Show(language.Plsbb); return; }


            try
            {
                register.userName = register.email;
                string url = Public.urlRegister;
                using WebClient MyWebClient = new WebClient();
                MyWebClient.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                register.timestamp = Public.GettimeStamp(DateTime.Now);
                // Sorted by key, so the signed content does not depend on the order in which
                // GetFields returns the fields.
                IDictionary<string, string> dic = new SortedDictionary<string, string>();
                foreach (FieldInfo f in register.GetType().GetFields())
                {
                    // The signature field is left out of the signed content and appKey takes its
                    // place, so a signature left from an earlier attempt has no effect on the new
                    // hash.
                    if (f.Name == "signature") { dic.Add("appKey", SignInHelper.Struct.appKey); continue; }
                    dic.Add(f.Name, f.GetValue(register).ToString());
                }
                register.signature = Public.SHA(Public.GetSignContent(dic));

                // The posted form holds every field including the fresh signature, but not appKey.
                NameValueCollection nvc = new NameValueCollection();
                foreach (FieldInfo f in register.GetType().GetFields())
                {
                    nvc.Add(f.Name, f.GetValue(register).ToString());
                }
                byte[] postData = MyWebClient.UploadValues(url, "POST", nvc);
                string s = Encoding.UTF8.GetString(postData);
                // A reply that is not JSON, or has no Success value, throws here or on the next
                // line and ends in the catch, which logs and shows the generic failure message.
                RegistrationReturn rr = JsonConvert.DeserializeObject<RegistrationReturn>(s);
                if (rr.Success.ToLower() == "true")
                {
                    MessageBox.Show(language.SuccessrRegister);
                    Close();
                }
                else MessageBox.Show(rr.Reason);
            }
            catch (Exception err)
            { 
                SimpleLog_SignIn.Log(language.RegisteFail, err.Message);
                MessageBox.Show(language.RegisteFail);
            }
        }

        private void BtnGetVerificationCode_Click(object sender, EventArgs e)
        {
            // Sending a code needs more than 3 characters, while registering accepts exactly 3.
            // Both need an e-mail that the user typed, not the placeholder.
            if (register.email.Length <= 3 || TxtPhoneNumber.Tag.ToString() != "true") { MessageBox.Show(language.Peea); return; }
            // Tag "true" means no countdown is running; while it is "false" a click does nothing.
            if (BtnGetVerificationCode.Tag.ToString() == "true")
            {
                try
                {
                    string url = Public.urlRegister;
                    using WebClient MyWebClient = new WebClient();
                    MyWebClient.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                    verificationCode.timestamp = Public.GettimeStamp(DateTime.Now);
                    IDictionary<string, string> dic = new SortedDictionary<string, string>();
                    foreach (FieldInfo f in verificationCode.GetType().GetFields())
                    {
                        if (f.Name == "signature") { dic.Add("appKey", SignInHelper.Struct.appKey); continue; }
                        // Same signing scheme as registration, except that event_ is renamed to
                        // event, a C# keyword, both in the signed content and in the posted form.
                        if (f.Name == "event_") { dic.Add("event", f.GetValue(verificationCode).ToString()); continue; }
                        dic.Add(f.Name, f.GetValue(verificationCode).ToString());
                    }
                    verificationCode.signature = Public.SHA(Public.GetSignContent(dic));

                    NameValueCollection nvc = new NameValueCollection();
                    foreach (FieldInfo f in verificationCode.GetType().GetFields())
                    {
                        if(f.Name == "event_") nvc.Add("event", f.GetValue(verificationCode).ToString());
                        else nvc.Add(f.Name, f.GetValue(verificationCode).ToString());
                    }
                    byte[] postData = MyWebClient.UploadValues(url, "POST", nvc);
                    string s = Encoding.UTF8.GetString(postData);
                    RegistrationReturn rr = JsonConvert.DeserializeObject<RegistrationReturn>(s);
                    if (rr.Success.ToLower() == "true")
                    {
                        // The countdown runs on its own thread so that Sleep does not freeze the
                        // dialog.
                        // The button is blocked before the countdown starts, so a click queued
                        // meanwhile sends nothing.
                        System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(Timer)) { IsBackground = true };
                        BtnGetVerificationCode.Tag = "false";
                        // The boxed 60 is cast back to int in Timer, so the argument must stay an
                        // int.
                        t.Start(60);
                    }
                    else MessageBox.Show(rr.Reason);
                }
                catch (Exception err){ SimpleLog_SignIn.Log(language.SendVerificationCode, err.Message); MessageBox.Show(language.GetVerificationCodeFail); }
            }
        }
        /// <summary>
        /// Runs on the background thread. With time 60 the loop decrements first, so the button
        /// shows 59, 58 and so on down to 0, one second apart, about 60 seconds in all; then the
        /// button text and Tag "true" are restored on the UI thread.
        /// </summary>
        private void Timer(object time)
        {
            try
            {
                int index = (int)time;
                BtnGetVerificationCode.Tag = "false";
                while (index > 0)
                {
                    index--;
                    if (BtnGetVerificationCode.InvokeRequired)
                    {
                        // RIS carries the text "nn" where the remaining seconds go.
                        Action<string> a = new Action<string>(x => { BtnGetVerificationCode.Text = language.RIS.Replace("nn", x); });
                        BtnGetVerificationCode.Invoke(a, new object[] { index.ToString() });
                    }
                    else BtnGetVerificationCode.Text = language.RIS.Replace("nn", index.ToString());
                    System.Threading.Thread.Sleep(1000);
                }
                Action a1 = new Action(() => { BtnGetVerificationCode.Text = language.SendVerificationCode; BtnGetVerificationCode.Tag = "true"; });
                // If the dialog closes mid-countdown, these Invoke calls can throw; the catch
                // below logs the message and the thread ends without restoring the button.
                Invoke(a1);
            }
            catch (Exception err) { SimpleLog_SignIn.Log(err.Message); }
        }

        /// <summary>
        /// Marks every key as handled, so a control using this handler takes no typed characters.
        /// </summary>
        private void CmbAddressProvince_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }
        
        private void TxtVerificationCode_TextChanged(object sender, EventArgs e)
        {
            register.code = TxtVerificationCode.Text;
        }

        private void TxtPassword_TextChanged(object sender, EventArgs e)
        {
            register.password = TxtPassword.Text;
        }

        /// <summary>
        /// The typed e-mail feeds the register request, the code request and the user name at once.
        /// </summary>
        private void TxtPhoneNumber_TextChanged(object sender, EventArgs e)
        {
            register.email = TxtPhoneNumber.Text;
            verificationCode.email = register.email;
            register.userName = register.email;
        }

        /// <summary>
        /// Both password boxes write the same field, so register.password holds the text of
        /// whichever box changed last; the equality check in BtnRegister_Click compares the boxes
        /// themselves.
        /// </summary>
        private void TxtDuplicatepassword_TextChanged(object sender, EventArgs e)
        {
            register.password = TxtDuplicatepassword.Text;
        }

        private void CloseWindow_MouseEnter(object sender, EventArgs e)
        {
            CloseWindow.BackgroundImage = SignIn.Properties.Resources.SignIn_Close_s;
        }

        private void CloseWindow_MouseLeave(object sender, EventArgs e)
        {
            CloseWindow.BackgroundImage = SignIn.Properties.Resources.SignIn_Close_n;
        }

        /// <summary>
        /// A placeholder (Tag "false") is cleared on entry while user text is kept; clearing fires
        /// TextChanged, which empties the matching register field.
        /// </summary>
        private void Txt_Enter(object sender, EventArgs e)
        {
            TextBox t = (TextBox)sender;
            if (!Convert.ToBoolean(t.Tag.ToString()))
            {
                t.Text = "";
            }
            t.ForeColor = Color.Black;

            if (t.Name == "TxtPassword" || t.Name == "TxtDuplicatepassword")
            {
                // ForeColor was just set to Black, so password boxes mask with '*' on entry.
                if (t.ForeColor == Color.Black) t.PasswordChar = '*';
                else t.PasswordChar = '\0';
            }
        }

        /// <summary>
        /// An emptied box gets its placeholder back in grey with Tag "false", and any text left in
        /// it sets Tag "true", which the click handlers need before sending. Restoring the
        /// placeholder fires TextChanged, so the register field holds the placeholder again.
        /// </summary>
        private void Txt_Leave(object sender, EventArgs e)
        {
            TextBox t = (TextBox)sender;
            if (t.Text == "") 
            {
                switch (t.Name)
                {
                    case "TxtPhoneNumber":
                        t.Text = language.Account;
                        break;
                    case "TxtVerificationCode":
                        t.Text = language.IdentifyingCode;
                        break;
                    case "TxtPassword":
                        t.Text = language.Password;
                        break;
                    case "TxtDuplicatepassword":
                        t.Text = language.ConfirmPassword;
                        break;
                }
                t.ForeColor = Color.LightGray;
                t.Tag = "false";
            }
            else
            {
                t.Tag = "true";
            }

            if (t.Name == "TxtPassword" || t.Name == "TxtDuplicatepassword")
            {
                // Here the colour decides: a grey placeholder is shown unmasked, while user text
                // stays masked.
                if (t.ForeColor == Color.Black) t.PasswordChar = '*';
                else t.PasswordChar = '\0';
            }
        }
    }
}
