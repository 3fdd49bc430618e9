/*
 * Shows an email sign-in window, builds a signed login request from the typed account and
 * password, and posts it to a server. The two text boxes use a gray placeholder with a Tag of
 * "true" or "false" that says whether the box holds real input. Their TextChanged handlers copy
 * each edit into the signIn struct. The sign-in click checks the Tags and lengths, signs the
 * struct's fields, posts them and reads the JSON reply. On success it records the user in shared
 * statics, saves or clears remembered credentials in AccountPassword.xml and closes with
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using SignInHelper;
using Newtonsoft.Json;
using static SignInHelper.Json;
using System.Collections.Specialized;
using SignInPhone.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Text;
using System.Net;
using CustomFormStyle;
using System.Threading;

namespace SignInEmail.Forms
{
    public class EmailFormLogIn : Form
    {
        public EmailFormLogIn()
        {
            // The UI culture is set before InitializeComponent because ApplyResources reads
            // CurrentUICulture, so the localized texts and layout follow the configured language.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(LanguageAdmin._DefaultLanguage);
            this.InitializeComponent();
            // Uses the shared Struct.BackgroundColor in place of the designer's fixed color (199,
            // 0, 10).
            this.BtnSignIn.BackColor = this.BtnForgetPassword.FlatAppearance.MouseDownBackColor = this.BtnEmailRegister.FlatAppearance.MouseDownBackColor = Struct.BackgroundColor;
            this.Init();
            this.ShowInTaskbar = false;
        }

        private void Init()
        {
            // Every string field is set to a non-null value here because BtnSignIn_Click calls
            // ToString on each field value.
            this.signIn = default(Struct.SignInEmail);
            this.signIn.phone = "";
            this.signIn.signature = "";
            this.signIn.requestType = "User";
            this.signIn.fun = "newLogin";
            this.signIn.appId = Struct.appId;
            this.signIn.email = "";
            this.signIn.accountType = "2";
            this.signIn.password = "";
            // bool.Parse accepts only "true" or "false" (any case), so the stored flag must hold
            // one of those values.
            string value = LanguageAdmin.Read(EmailFormLogIn.AccountPassword, "/AccountPassword/AutomaticLogon", "");
            if (bool.Parse(value))
            {
                this.AutomaticLogon.Checked = true;
                this.TxtPassword.PasswordChar = '*';
                this.TxtPhoneNumber.Text = LanguageAdmin.Read(EmailFormLogIn.AccountPassword, "/AccountPassword/Account", "");
                this.TxtPassword.Text = LanguageAdmin.Read(EmailFormLogIn.AccountPassword, "/AccountPassword/Password", "");
                // The Tag "true" marks restored credentials as real input, so Txt_Enter keeps them
                // and the sign-in checks pass without retyping.
                this.TxtPassword.Tag = this.TxtPhoneNumber.Tag = "true";
                this.TxtPassword.ForeColor = this.TxtPhoneNumber.ForeColor = Color.Black;
            }
            else
            {
                // Placeholder state: light gray localized hint text with a Tag of "false".
                this.TxtPhoneNumber.Text = language.Account;
                this.TxtPhoneNumber.ForeColor = Color.LightGray;
                this.TxtPhoneNumber.Tag = "false";
                this.TxtPassword.Text = language.Password;
                this.TxtPassword.ForeColor = Color.LightGray;
                this.TxtPassword.Tag = "false";
            }
        }

        private void CloseWindow_Click(object sender, EventArgs e)
        {
            // Clearing the account and returning DialogResult.No tells the caller that no one
            // signed in.
            Struct.accountNumber = string.Empty;
            this.DialogResult = DialogResult.No;
            this.Dispose();
            this.Close();
        }

        private void BtnSignIn_Click(object sender, EventArgs e)
        {
            try
            {
                // The TextChanged handlers also copy placeholder text into signIn, so the Tag
                // checks are needed to reject hints. Example: a 5-character password such as
                // "abc12" fails the 6 to 16 range and shows the second message.
                if (this.signIn.email.Length < 3 || this.TxtPhoneNumber.Tag.ToString() != "true")
                {
                    MessageBox.Show(language.Peea);
                }
                else if (this.signIn.password.Length < 6 || this.signIn.password.Length > 16 || this.TxtPassword.Tag.ToString() != "true")
                {
                    MessageBox.Show(language.Plsbb);
                }
                else
                {
                    string urlRegister = Public.urlRegister;
                    this.signIn.timestamp = Public.GettimeStamp(DateTime.Now);
                    // SortedDictionary orders the keys with the default string comparer, which
                    // fixes the order of the signing input whatever order reflection returns the
                    // fields in. Add throws on a duplicate key.
                    IDictionary<string, string> dictionary = new SortedDictionary<string, string>();
                    foreach (FieldInfo fieldInfo in this.signIn.GetType().GetFields())
                    {
                        // The signature field is left out of its own input, and the appKey is used
                        // in its place. The key therefore shapes the hash but is never sent.
                        if (fieldInfo.Name == "signature")
                        {
                            dictionary.Add("appKey", Struct.appKey);
                        }
                        else
                        {
                            dictionary.Add(fieldInfo.Name, fieldInfo.GetValue(this.signIn).ToString());
                        }
                    }
                    // The signature must be stored before the second loop so that it is included
                    // in the posted fields.
                    this.signIn.signature = Public.SHA(Public.GetSignContent(dictionary));
                    NameValueCollection nameValueCollection = new NameValueCollection();
                    foreach (FieldInfo fieldInfo in this.signIn.GetType().GetFields())
                    {
                        nameValueCollection.Add(fieldInfo.Name, fieldInfo.GetValue(this.signIn).ToString());
                    }
                    using WebClient webClient = new WebClient();
                    webClient.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
                    byte[] bytes = webClient.UploadValues(urlRegister, "POST", nameValueCollection);
                    string result = Encoding.UTF8.GetString(bytes);
                    RegistrationReturn1 registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn1>(result);
                    // The comparison is case-insensitive, so "True" and "true" both count as
                    // success. A null Success or data throws, and the catch below handles it.
                    if (registrationReturn.Success.ToLower() == "true")
                    {
                        Public.userId = registrationReturn.data.userid;
                        Public.head_pic = registrationReturn.data.head_pic;
                        if (this.AutomaticLogon.Checked)
                        {
                            // With the box checked, the account and password are written to
                            // AccountPassword.xml so that Init can fill them in on the next start.
                            this.SetDefaultAccountPassword("true", this.signIn.email, this.signIn.password);
                        }
                        else
                        {
                            this.SetDefaultAccountPassword("false", "", "");
                        }
                        Struct.accountNumber = this.signIn.email;
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                    else
                    {
                        Struct.accountNumber = string.Empty;
                        MessageBox.Show(registrationReturn.Reason);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, JSON and null errors all end here: each is logged and shown, and the
                // form stays open.
                SimpleLog_SignIn.Log("登录", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Writes all three nodes each time, so clearing also resets the flag that Init parses.
        /// </summary>
        private void SetDefaultAccountPassword(string check, string account, string password)
        {
            LanguageAdmin.updateinfo(EmailFormLogIn.AccountPassword, "/AccountPassword/AutomaticLogon", "", check);
            LanguageAdmin.updateinfo(EmailFormLogIn.AccountPassword, "/AccountPassword/Account", "", account);
            LanguageAdmin.updateinfo(EmailFormLogIn.AccountPassword, "/AccountPassword/Password", "", password);
        }

        private void TxtPhoneNumber_TextChanged(object sender, EventArgs e)
        {
            this.signIn.email = this.TxtPhoneNumber.Text;
        }

        private void TxtPassword_TextChanged(object sender, EventArgs e)
        {
            this.signIn.password = this.TxtPassword.Text;
        }

        /// <summary>
        /// Keeps a placeholder in the box. When the box is emptied, the hint is shown unmasked.
        /// When the user types next to the hint, the hint is removed. Example: hint "Password" with
        /// Length 8, typing "x" gives "xPassword" (9 &gt; 8), which becomes "x" with the caret at
        /// the end.
        /// </summary>
        private void TextChanged1(TextBox TB, int Length, string text)
        {
            if (TB.Text.Length < 1)
            {
                TB.Text = text;
                TB.ForeColor = Color.FromArgb(150, 150, 150);
                TB.PasswordChar = '\0';
            }
            else if (TB.Text.Length > Length && TB.Text.Contains(text))
            {
                TB.Text = TB.Text.Replace(text, "");
                TB.Select(TB.Text.Length, 0);
                TB.ForeColor = Color.Black;
                TB.PasswordChar = '*';
            }
        }

        /// <summary>
        /// Closes this form before showing the phone form modelessly, so only the phone form stays
        /// on screen.
        /// </summary>
        private void ButPhoneLogIn_Click(object sender, EventArgs e)
        {
            PhoneFormLogIn phoneFormLogIn = new PhoneFormLogIn();
            phoneFormLogIn.StartPosition = FormStartPosition.CenterScreen;
            this.Close();
            phoneFormLogIn.Show();
        }

        /// <summary>
        /// Opens a modal dialog. The using block disposes it once it returns.
        /// </summary>
        private void BtnRegister_Click(object sender, EventArgs e)
        {
            using (EmailFormRegister emailFormRegister = new EmailFormRegister())
            {
                emailFormRegister.StartPosition = FormStartPosition.CenterParent;
                emailFormRegister.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the phone registration form modelessly and then closes this form.
        /// </summary>
        private void BtnPhoneRegister_Click(object sender, EventArgs e)
        {
            PhoneFormRegister phoneFormRegister = new PhoneFormRegister();
            phoneFormRegister.StartPosition = FormStartPosition.CenterParent;
            phoneFormRegister.Show();
            this.Close();
        }

        private void BtnForgetPassword_Click(object sender, EventArgs e)
        {
            using (EmailFormResetPassword emailFormResetPassword = new EmailFormResetPassword())
            {
                emailFormResetPassword.StartPosition = FormStartPosition.CenterParent;
                emailFormResetPassword.ShowDialog();
            }
        }

        /// <summary>
        /// Clears the box only while it holds a placeholder (Tag "false"). Restored or typed text
        /// is kept, and the password box becomes masked.
        /// </summary>
        private void Txt_Enter(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (!Convert.ToBoolean(textBox.Tag.ToString()))
            {
                textBox.Text = "";
            }
            textBox.ForeColor = Color.Black;
            if (textBox.Name == "TxtPassword")
            {
                if (textBox.ForeColor == Color.Black)
                {
                    textBox.PasswordChar = '*';
                }
                else
                {
                    textBox.PasswordChar = '\0';
                }
            }
        }

        private void Txt_Leave(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // An empty box goes back to its hint with Tag "false". Any other text is marked as
            // real input.
            if (textBox.Text == "")
            {
                switch (textBox.Name)
                {
                    case "TxtPhoneNumber":
                        textBox.Text = language.Account;
                        break;
                    case "TxtPassword":
                        textBox.Text = language.Password;
                        break;
                }
                textBox.ForeColor = Color.LightGray;
                textBox.Tag = "false";
            }
            else
            {
                textBox.Tag = "true";
            }
            // The password is masked only while its text is black, so the gray hint stays
            // readable.
            if (textBox.Name == "TxtPassword")
            {
                if (textBox.ForeColor == Color.Black)
                {
                    textBox.PasswordChar = '*';
                }
                else
                {
                    textBox.PasswordChar = '\0';
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and applies localized properties through the resource manager. It
        /// also wires both text boxes to the shared Enter and Leave handlers and the buttons to
        /// their Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(EmailFormLogIn));
            this.BtnEmailRegister = new Button();
            this.AutomaticLogon = new CheckBox();
            this.BtnForgetPassword = new Button();
            this.BtnSignIn = new Button();
            this.ButPhoneLogIn = new Button();
            this.label1 = new Label();
            this.customForm = new CustomForm();
            this.CloseWindow = new Panel();
            this.panel5 = new Panel();
            this.panel2 = new Panel();
            this.TxtPassword = new TextBox();
            this.panel3 = new Panel();
            this.panel4 = new Panel();
            this.TxtPhoneNumber = new TextBox();
            this.panel1 = new Panel();
            this.panel5.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            this.BtnEmailRegister.FlatAppearance.BorderColor = Color.White;
            this.BtnEmailRegister.FlatAppearance.BorderSize = 0;
            this.BtnEmailRegister.FlatAppearance.MouseDownBackColor = Color.FromArgb(199, 0, 10);
            this.BtnEmailRegister.FlatAppearance.MouseOverBackColor = Color.White;
            componentResourceManager.ApplyResources(this.BtnEmailRegister, "BtnEmailRegister");
            this.BtnEmailRegister.Name = "BtnEmailRegister";
            this.BtnEmailRegister.UseVisualStyleBackColor = true;
            this.BtnEmailRegister.Click += new EventHandler(this.BtnRegister_Click);
            componentResourceManager.ApplyResources(this.AutomaticLogon, "AutomaticLogon");
            this.AutomaticLogon.Name = "AutomaticLogon";
            this.AutomaticLogon.UseVisualStyleBackColor = true;
            this.BtnForgetPassword.FlatAppearance.BorderColor = Color.White;
            this.BtnForgetPassword.FlatAppearance.BorderSize = 0;
            this.BtnForgetPassword.FlatAppearance.MouseDownBackColor = Color.FromArgb(199, 0, 10);
            this.BtnForgetPassword.FlatAppearance.MouseOverBackColor = Color.White;
            componentResourceManager.ApplyResources(this.BtnForgetPassword, "BtnForgetPassword");
            this.BtnForgetPassword.Name = "BtnForgetPassword";
            this.BtnForgetPassword.UseVisualStyleBackColor = true;
            this.BtnForgetPassword.Click += new EventHandler(this.BtnForgetPassword_Click);
            this.BtnSignIn.BackColor = Color.FromArgb(199, 0, 10);
            this.BtnSignIn.FlatAppearance.BorderSize = 0;
            componentResourceManager.ApplyResources(this.BtnSignIn, "BtnSignIn");
            this.BtnSignIn.ForeColor = Color.White;
            this.BtnSignIn.Name = "BtnSignIn";
            this.BtnSignIn.UseVisualStyleBackColor = false;
            this.BtnSignIn.Click += new EventHandler(this.BtnSignIn_Click);
            this.ButPhoneLogIn.FlatAppearance.BorderColor = Color.White;
            this.ButPhoneLogIn.FlatAppearance.BorderSize = 0;
            this.ButPhoneLogIn.FlatAppearance.MouseDownBackColor = Color.FromArgb(199, 0, 10);
            this.ButPhoneLogIn.FlatAppearance.MouseOverBackColor = Color.White;
            componentResourceManager.ApplyResources(this.ButPhoneLogIn, "ButPhoneLogIn");
            this.ButPhoneLogIn.Name = "ButPhoneLogIn";
            this.ButPhoneLogIn.UseVisualStyleBackColor = true;
            this.ButPhoneLogIn.Click += new EventHandler(this.ButPhoneLogIn_Click);
            componentResourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.customForm.BackColor = Color.Transparent;
            componentResourceManager.ApplyResources(this.customForm, "customForm");
            this.customForm.Name = "customForm";
            this.customForm.ShowSizeGrid = false;
            this.CloseWindow.BackgroundImage = SignIn.Properties.Resources.SignIn_Close_n;
            componentResourceManager.ApplyResources(this.CloseWindow, "CloseWindow");
            this.CloseWindow.Name = "CloseWindow";
            this.CloseWindow.Click += new EventHandler(this.CloseWindow_Click);
            this.panel5.BackgroundImage = SignIn.Properties.Resources.SignIn_ComBg;
            componentResourceManager.ApplyResources(this.panel5, "panel5");
            this.panel5.Controls.Add(this.panel2);
            this.panel5.Controls.Add(this.TxtPassword);
            this.panel5.Name = "panel5";
            this.panel2.BackgroundImage = SignIn.Properties.Resources.SignIn_Password;
            componentResourceManager.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            componentResourceManager.ApplyResources(this.TxtPassword, "TxtPassword");
            this.TxtPassword.BackColor = Color.White;
            this.TxtPassword.BorderStyle = BorderStyle.None;
            this.TxtPassword.ForeColor = Color.FromArgb(150, 150, 150);
            this.TxtPassword.Name = "TxtPassword";
            this.TxtPassword.TextChanged += new EventHandler(this.TxtPassword_TextChanged);
            this.TxtPassword.Enter += new EventHandler(this.Txt_Enter);
            this.TxtPassword.Leave += new EventHandler(this.Txt_Leave);
            this.panel3.BackgroundImage = SignIn.Properties.Resources.SignIn_ComBg;
            componentResourceManager.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.TxtPhoneNumber);
            this.panel3.Name = "panel3";
            this.panel4.BackgroundImage = SignIn.Properties.Resources.SignIn_Phone;
            componentResourceManager.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            this.TxtPhoneNumber.BackColor = Color.White;
            this.TxtPhoneNumber.BorderStyle = BorderStyle.None;
            componentResourceManager.ApplyResources(this.TxtPhoneNumber, "TxtPhoneNumber");
            this.TxtPhoneNumber.ForeColor = Color.FromArgb(150, 150, 150);
            this.TxtPhoneNumber.Name = "TxtPhoneNumber";
            this.TxtPhoneNumber.TextChanged += new EventHandler(this.TxtPhoneNumber_TextChanged);
            this.TxtPhoneNumber.Enter += new EventHandler(this.Txt_Enter);
            this.TxtPhoneNumber.Leave += new EventHandler(this.Txt_Leave);
            this.panel1.BackgroundImage = SignIn.Properties.Resources.SignIn_Phone;
            componentResourceManager.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            componentResourceManager.ApplyResources(this, "$this");
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ButPhoneLogIn);
            this.Controls.Add(this.CloseWindow);
            this.Controls.Add(this.BtnEmailRegister);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.AutomaticLogon);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.BtnForgetPassword);
            this.Controls.Add(this.BtnSignIn);
            this.Controls.Add(this.customForm);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "EmailFormLogIn";
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Request fields that are kept up to date from the text boxes. Reflection over its public
        /// fields decides both what is signed and what is posted.
        /// </summary>
        private Struct.SignInEmail signIn;

        /// <summary>
        /// File that holds the remembered-login flag, the account and the password, used by Init
        /// and SetDefaultAccountPassword.
        /// </summary>
        private const string AccountPassword = "AccountPassword.xml";

        private Panel CloseWindow;

        private TextBox TxtPassword;

        private TextBox TxtPhoneNumber;

        private Panel panel1;

        private Panel panel2;

        private CheckBox AutomaticLogon;

        private Button BtnSignIn;

        private Button BtnEmailRegister;

        private Button BtnForgetPassword;

        private Panel panel4;

        private Panel panel3;

        private Panel panel5;

        private Button ButPhoneLogIn;

        private Label label1;

        private CustomForm customForm;

        private IContainer components = null;
    }
}
