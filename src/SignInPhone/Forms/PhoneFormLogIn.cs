/*
 * Phone-number sign-in dialog. TextChanged handlers copy both boxes into a request record, and
 * each box's Tag, "true" or "false", tells typed text from a gray prompt. The sign-in button
 * validates the record, signs it with SHA-1 and posts it to Public.urlRegister. On success it
 * stores the user id and picture in Public, saves or clears the remembered account in
 * AccountPassword.xml, sets Struct.accountNumber and closes with OK. Register and password reset
 * run as modal children, while switching to e-mail closes this form and shows the e-mail one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using SignInEmail.Forms;
using SignInHelper;
using static SignInHelper.Json;

namespace SignInPhone.Forms
{
    /// <summary>
    /// 手机号登录窗体
    /// </summary>
    public partial class PhoneFormLogIn : Form
    {
        /// <summary>
        /// The request record. Every public field that reflection finds is both hashed and posted,
        /// so a field added to Struct.SignIn changes the request and its signature.
        /// </summary>
        private Struct.SignIn signIn;

        private const string AccountPassword = "AccountPassword.xml";

        public PhoneFormLogIn()
        {
            // Set before InitializeComponent because ApplyResources loads the texts of the current
            // UI culture; set afterwards, the controls would keep the previous culture's texts.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(LanguageAdmin._DefaultLanguage);
            InitializeComponent();
            BtnForgetPassword.FlatAppearance.MouseDownBackColor = BtnRegister.FlatAppearance.MouseDownBackColor =
                ButEmailLogIn.FlatAppearance.MouseDownBackColor = BtnSignIn.BackColor = Struct.BackgroundColor;
            Init();
            ShowInTaskbar = false;
        }

        /// <summary>
        /// The AutomaticLogon node must read true or false in any case, since bool.Parse throws on
        /// anything else and nothing here catches it.
        /// </summary>
        private void Init()
        {
            // Built before the boxes get their text. The Text assignments below raise TextChanged,
            // which copies into signIn.phone and signIn.password; in the other order this
            // initializer would reset the prefilled values to empty.
            signIn = new Struct.SignIn
            {
                signature = "",
                requestType = "User",
                fun = "newLogin",
                appId = Struct.appId,
                phone = "",
                password = "",
                accountType = "1"
            };
            // 记住的账号与邮箱登录共用同一个文件
            if (bool.Parse(LanguageAdmin.Read(AccountPassword, "/AccountPassword/AutomaticLogon", "")))
            {
                AutomaticLogon.Checked = true;
                TxtPassword.PasswordChar = '*';
                TxtPhoneNumber.Text = LanguageAdmin.Read(AccountPassword, "/AccountPassword/Account", "");
                TxtPassword.Text = LanguageAdmin.Read(AccountPassword, "/AccountPassword/Password", "");
                TxtPhoneNumber.Tag = TxtPassword.Tag = "true";
                TxtPhoneNumber.ForeColor = TxtPassword.ForeColor = Color.Black;
            }
            else
            {
                // The prompts also reach signIn through TextChanged. Sign-in refuses the phone
                // prompt through IsPhoneNumber and the password prompt through its "false" Tag.
                TxtPhoneNumber.Text = language.Phone;
                TxtPassword.Text = language.Password;
                TxtPhoneNumber.ForeColor = TxtPassword.ForeColor = Color.LightGray;
                TxtPhoneNumber.Tag = TxtPassword.Tag = "false";
            }
        }

        private void CloseWindow_Click(object sender, EventArgs e)
        {
            Struct.accountNumber = string.Empty;
            DialogResult = DialogResult.No;
            Dispose();
            Close();
        }

        /// <summary>
        /// Validates, then signs and posts. Any exception from the post or the reply parsing is
        /// logged under the title 登录 and shown, and the dialog stays open.
        /// </summary>
        private void BtnSignIn_Click(object sender, EventArgs e)
        {
            try
            {
                // 13800138000 matches ^1[3-9][0-9]{9}$; the 10-digit 1380013800 does not.
                if (!Public.IsPhoneNumber(signIn.phone))
                {
                    MessageBox.Show(language.ErrorPhoneNumber);
                    return;
                }
                // The password must be 6 to 16 characters, so secret12 (8) passes and a
                // 17-character one fails. The Tag must be "true", so a box still showing its
                // prompt is refused.
                if (signIn.password.Length < 6 || signIn.password.Length > 16 || TxtPassword.Tag.ToString() != "true")
                {
                    MessageBox.Show(language.ErrorPassword);
                    return;
                }
                string url = Public.urlRegister;
                signIn.timestamp = Public.GettimeStamp(DateTime.Now);
                // Sorted by key with the default string comparer, which gives a fixed field order;
                // the SignInServer stub sorts the same way when it checks.
                IDictionary<string, string> dic = new SortedDictionary<string, string>();
                foreach (FieldInfo f in signIn.GetType().GetFields())
                {
                    // The signature slot is left out of the hash and appKey takes its place.
                    // appKey is added only here, so it is hashed but not among the posted values.
                    if (f.Name == "signature") { dic.Add("appKey", Struct.appKey); continue; }
                    dic.Add(f.Name, f.GetValue(signIn).ToString());
                }
                signIn.signature = Public.SHA(Public.GetSignContent(dic));
                NameValueCollection nvc = new NameValueCollection();
                foreach (FieldInfo f in signIn.GetType().GetFields())
                {
                    nvc.Add(f.Name, f.GetValue(signIn).ToString());
                }
                using WebClient webClient = new WebClient();
                webClient.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                string s = Encoding.UTF8.GetString(webClient.UploadValues(url, "POST", nvc));
                RegistrationReturn1 rr = JsonConvert.DeserializeObject<RegistrationReturn1>(s);
                // The comparison with "true" ignores case. A reply that gives no object or no
                // Success throws, and the catch below handles it.
                if (rr.Success.ToLower() == "true")
                {
                    Public.userId = rr.data.userid;
                    Public.head_pic = rr.data.head_pic;
                    // A checked box stores the phone and password for the next dialog. An
                    // unchecked box writes empty values, so an earlier remembered account is
                    // dropped.
                    if (AutomaticLogon.Checked) SetDefaultAccountPassword("true", signIn.phone, signIn.password);
                    else SetDefaultAccountPassword("false", "", "");
                    Struct.accountNumber = signIn.phone;
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    Struct.accountNumber = string.Empty;
                    MessageBox.Show(rr.Reason);
                }
            }
            catch (Exception ex)
            {
                SimpleLog_SignIn.Log("登录", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        private void SetDefaultAccountPassword(string check, string account, string password)
        {
            LanguageAdmin.updateinfo(AccountPassword, "/AccountPassword/AutomaticLogon", "", check);
            LanguageAdmin.updateinfo(AccountPassword, "/AccountPassword/Account", "", account);
            LanguageAdmin.updateinfo(AccountPassword, "/AccountPassword/Password", "", password);
        }

        private void TxtPhoneNumber_TextChanged(object sender, EventArgs e)
        {
            signIn.phone = TxtPhoneNumber.Text;
        }

        private void TxtPassword_TextChanged(object sender, EventArgs e)
        {
            signIn.password = TxtPassword.Text;
        }

        /// <summary>
        /// 手机限制只能输入数字
        /// </summary>
        private void TxtPhoneNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\b' && (e.KeyChar < '0' || e.KeyChar > '9'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes this form with no DialogResult before showing the e-mail form modelessly. A
        /// ShowDialog on this form therefore returns Cancel while the e-mail dialog stays open.
        /// </summary>
        private void ButEmailLogIn_Click(object sender, EventArgs e)
        {
            EmailFormLogIn emailFormLogIn = new EmailFormLogIn();
            emailFormLogIn.StartPosition = FormStartPosition.CenterScreen;
            Close();
            emailFormLogIn.Show();
        }

        private void BtnRegister_Click(object sender, EventArgs e)
        {
            using (PhoneFormRegister phoneFormRegister = new PhoneFormRegister())
            {
                phoneFormRegister.StartPosition = FormStartPosition.CenterParent;
                phoneFormRegister.ShowDialog();
            }
        }

        private void BtnForgetPassword_Click(object sender, EventArgs e)
        {
            using (PhoneFormResetPassword phoneFormResetPassword = new PhoneFormResetPassword())
            {
                phoneFormResetPassword.StartPosition = FormStartPosition.CenterParent;
                phoneFormResetPassword.ShowDialog();
            }
        }

        /// <summary>
        /// Shared by both boxes. A "false" Tag means the box holds its prompt, which is cleared on
        /// entry, and the password box starts masking here.
        /// </summary>
        private void Txt_Enter(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (!Convert.ToBoolean(textBox.Tag.ToString())) textBox.Text = "";
            textBox.ForeColor = Color.Black;
            if (textBox.Name == "TxtPassword") textBox.PasswordChar = '*';
        }

        /// <summary>
        /// Puts the gray prompt back with Tag "false" when the box is left empty; otherwise it
        /// marks the text as real with "true", which the password check in BtnSignIn_Click reads.
        /// </summary>
        private void Txt_Leave(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox.Text == "")
            {
                textBox.Text = textBox.Name == "TxtPhoneNumber" ? language.Phone : language.Password;
                textBox.ForeColor = Color.LightGray;
                textBox.Tag = "false";
            }
            else textBox.Tag = "true";
            if (textBox.Name == "TxtPassword")
            {
                // 提示文字不加密显示
                textBox.PasswordChar = textBox.ForeColor == Color.Black ? '*' : '\0';
            }
        }
    }
}
