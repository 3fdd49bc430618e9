/*
 * Runs a phone-number registration dialog. As the user types, the text boxes and the industry
 * combo box copy their input into request objects, and three routines post those objects to
 * Public.urlRegister. Every request is signed the same way. Its public fields are gathered by
 * reflection into a sorted dictionary, with the signature slot replaced by the app key. That
 * content is hashed into the signature, and then each field, now including the signature, is
 * posted as form values. Init must run before any handler, because the handlers write into the
 * objects it creates; the verification-code button's Tag string is a busy flag shared with a
 * background countdown thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Threading;
using SignInHelper;
using static SignInHelper.Json;
using System.Reflection;
using System.Collections;

namespace SignInPhone.Forms
{
    public partial class PhoneFormRegister : Form
    {
        /// <summary>
        /// Request objects created by Init. Their public fields become both the posted form values
        /// and the signing input, so adding a public field to these types changes both the request
        /// and the signature.
        /// </summary>
        Struct.Register register;
        Struct.VerificationCode verificationCode;//验证请求
        Struct.GetRegion getRegion;
        Struct.GetIndustry industry;

        #region 构造函数
        public PhoneFormRegister()
        {
            // The UI culture is set before InitializeComponent so that each ApplyResources call
            // picks the layout and text of the chosen language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageAdmin._DefaultLanguage);
            InitializeComponent();
            // Replaces the designer's fixed red with Struct.BackgroundColor, so the button colours
            // follow that shared value.
            BtnGetVerificationCode.FlatAppearance.MouseDownBackColor =
            BtnReturn.FlatAppearance.MouseDownBackColor =
            BtnRegister.BackColor =
            Struct.BackgroundColor;

            ShowInTaskbar = false;
            Init();
            // This is a synchronous network call. A network or parse failure is logged, and the
            // form opens with an empty industry list.
            try { GetIndustry(); }
            catch (Exception ex) { SimpleLog_SignIn.Log(ex.Message); }

        }
        #endregion

        #region 基础
        /// <summary>
        /// Builds fresh request objects with empty strings and fixed fun values. Calling it again
        /// discards anything the text boxes have already copied into them.
        /// </summary>
        void Init()
        {
            #region 信息
            //注册返回值
            register = new Struct.Register
            {
                signature = "",
                requestType = "User",
                fun = "newestRegister",
                appId = Struct.appId,
                userName = "",
                userType = 1,
                password = "",
                address = "",
                email = "",
                thirdType = "1",
                code = "",
                ip = "",
                head_pic = "",
                accountType = 1,
                province = "",
                trade = "",
                customTrade = "",
                source = 4,
                city = "",
            };


            //请求验证码
            verificationCode = new Struct.VerificationCode
            {
                signature = "",
                requestType = "User",
                fun = "smsValidate",
                appId = Struct.appId,
                smsType = "1",
            };
            //获取省份信息
            getRegion = new Struct.GetRegion()
            {
                signature = "",
                requestType = "User",
                fun = "getRegion",
                appId = Struct.appId,
                parent_id = "0",
            };

            //获取行业请求
            industry = new Struct.GetIndustry
            {
                signature = "",
                requestType = "User",
                fun = "getTrade",
                appId = Struct.appId,
            };
            #endregion
            #region 控件相关
            //为输入框赋提示文字，标签表示是否已输入内容
            TxtPhoneNumber.Text = language.Phone;
            // Assigning Text raises the TextChanged handlers wired in the designer. After these
            // lines, the register and verificationCode fields hold prompt strings until the user
            // types.
            TxtVerificationCode.Text = language.IdentifyingCode;
            TxtPassword.Text = language.Password;
            TxtDuplicatepassword.Text = language.ConfirmPassword;
            TxtPhoneNumber.ForeColor = TxtVerificationCode.ForeColor = TxtPassword.ForeColor = TxtDuplicatepassword.ForeColor = Color.LightGray;

            // The Tag string "false" marks a box as showing its prompt rather than user input.
            // Txt_Enter reads this flag and Txt_Leave updates it.
            TxtPhoneNumber.Tag = TxtVerificationCode.Tag = TxtPassword.Tag = TxtDuplicatepassword.Tag = "false";
            #endregion
        
        }

        
        /// <summary>
        /// Fetches the industry list synchronously on the UI thread and appends each returned name
        /// to CmbIndustry in server order. If Success is not "true", the list stays empty. Network
        /// or JSON exceptions propagate to the constructor's catch.
        /// </summary>
        void GetIndustry()
        {
            string url = Public.urlRegister;
            using WebClient web = new WebClient();
            web.Headers.Add("language", LanguageAdmin._DefaultLanguage);

            #region 签名
            //输入签名
            industry.signature = Public.SHA("fhgjkfdhgkdfgh");
            //时间戳
            industry.timestamp = Public.GettimeStamp(DateTime.Now);
            //添加签名到消息体中
            IDictionary<string, string> dictionary = new SortedDictionary<string, string>();
            // Signing input is every public field keyed by name, ordered by the SortedDictionary,
            // with the signature entry stored as appKey instead. A field whose value is null makes
            // ToString throw here.
            foreach (var f in industry.GetType().GetFields())
            {
                if (f.Name == "signature") { dictionary.Add("appKey", Struct.appKey); continue; }
                dictionary.Add(f.Name, f.GetValue(industry).ToString());
            }
            //添加签名信息
            industry.signature = Public.SHA(Public.GetSignContent(dictionary));
            #endregion

            #region 获得返回信息

            // This loop runs after the signature is stored, so the posted values carry the
            // signature computed just above.
            NameValueCollection param = new NameValueCollection();
            //添加键值对
            foreach (var f in industry.GetType().GetFields())
            {
                param.Add(f.Name, f.GetValue(industry).ToString());
            }
            //获取返回信息
            byte[] returnJson = web.UploadValues(url, "POST", param);
            //unicode解码，并转化字符串
            String textReturnValue = Encoding.UTF8.GetString(returnJson);
            #endregion
            #region 解析提取信息
            // The reply is read with the GetProvince shape, which only needs Success and a data
            // list whose items have a name.
            GetProvince getProvince = JsonConvert.DeserializeObject<GetProvince>(textReturnValue);
            if (getProvince.Success.ToLower() == "true")
            {
                for (int i = 0; i < getProvince.data.Count; i++)
                {
                    // Item order matters: CmbIndustry_TextChanged sends SelectedIndex + 1 as the
                    // trade value, so the first name added becomes "1".
                    this.CmbIndustry.Items.AddRange(new object[] { getProvince.data[i].name });
                }
            }
            #endregion

        }


        #endregion

        #region 窗口控件事件
        private void CloseWindow_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 手机限制只能输入数字
        /// </summary>
        private void TxtPhoneNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace are accepted from the keyboard.
            if (e.KeyChar != '\b' && (e.KeyChar < '0' || e.KeyChar > '9'))
            {
                // Handled suppresses the character, so typed letters and punctuation never reach
                // the box. Pasted text does not pass through this handler.
                e.Handled = true;
            }
         
        }
        /// <summary>
        /// 注册
        /// </summary>
        private void BtnRegister_Click(object sender, EventArgs e)
        {
 
            //判断手机号和密码格式是否有误
            if (!Public.IsPhoneNumber(register.phone))
            {
                MessageBox.Show(language.ErrorPhoneNumber);
                return;
            }
            // Accepts 6 to 16 characters inclusive and requires the two password boxes to hold the
            // same text. For example, a 5-character or 17-character password, or a mismatch, shows
            // ErrorPassword and stops.
            if (!(register.password.Length >= 6 && register.password.Length <= 16) || TxtPassword.Text != TxtDuplicatepassword.Text)
            {
                MessageBox.Show(language.ErrorPassword);
                return;
            }

            #region 注册请求
            try
            {
                // If this check fails, the click ends without a request and without any message.
                if (Public.IsPhoneNumber(TxtPhoneNumber.Text))
                {
                    string url = Public.urlRegister;
                    using WebClient web = new WebClient();
                    // Here the header value goes through LanguageMappingTable, while GetIndustry
                    // sends _DefaultLanguage directly.
                    web.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));

                    #region 签名
                    //时间戳
                    register.timestamp = Public.GettimeStamp(DateTime.Now);
                    //添加签名到消息体中
                    IDictionary<string, string> dictionary = new SortedDictionary<string, string>();
                    // Because the signature entry is replaced by appKey, a signature left over
                    // from an earlier click does not feed into the new one. The fresh timestamp
                    // makes each attempt's signature differ.
                    foreach (var f in register.GetType().GetFields())
                    {
                        if (f.Name == "signature") { dictionary.Add("appKey", Struct.appKey); continue; }
                        dictionary.Add(f.Name, f.GetValue(register).ToString());
                    }
                    //添加签名信息
                    register.signature = Public.SHA(Public.GetSignContent(dictionary));
                    #endregion
                    #region 获得返回信息

                    NameValueCollection param = new NameValueCollection();
                    //添加键值对
                    foreach (var f in register.GetType().GetFields())
                    {
                        param.Add(f.Name, f.GetValue(register).ToString());
                    }
                    //获取返回信息
                    byte[] returnJson = web.UploadValues(url, "POST", param);
                    //unicode解码，并转化字符串
                    String textReturnValue = Encoding.UTF8.GetString(returnJson);
                    #endregion
                    #region 解析提取信息
                    RegistrationReturn registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn>(textReturnValue);
                    // On success the form closes. Otherwise the server's Reason is shown and the
                    // form stays open so the user can retry.
                    if (registrationReturn.Success.ToLower() == "true")
                    {
                        MessageBox.Show(language.SuccessrRegister);
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show(registrationReturn.Reason);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Network, JSON and null-Success failures all end here. The detail goes only to
                // the log, and the user sees a generic message.
                SimpleLog_SignIn.Log(ex.Message);
                MessageBox.Show(language.RegisteFail);
            }
            #endregion
        }

        /// <summary>
        /// 点击获取验证码事件
        /// </summary>
        private void BtnGetVerificationCode_Click(object sender, EventArgs e)
        {
            // register.phone mirrors the phone box through TxtPhoneNumber_TextChanged, so this
            // checks what the user typed, or the prompt if nothing was typed.
            if (Public.IsPhoneNumber(register.phone))
            {
                // A Tag of "true" means idle. The designer sets it initially, and Timer sets it
                // again when a countdown ends.
                if (BtnGetVerificationCode.Tag.ToString() != "true") return;//当前倒计时没有结束，或者发送短信还没收到返回值，那么直接忽略此次操作
                try
                {
                    //启动倒计时
                    Thread threadTimer = new Thread(Timer) { IsBackground = true };
                    // The 60-second countdown starts before the post. It keeps running even if the
                    // request below fails, so the button stays locked for the full period either
                    // way.
                    threadTimer.Start(60);

                    #region 获取验证码
                    string url = Public.urlRegister;
                    using WebClient web = new WebClient();
                    web.Headers.Add("language", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));

                    #region 签名
                    //时间戳
                    verificationCode.timestamp = Public.GettimeStamp(DateTime.Now);
                    //添加签名到消息体中
                    IDictionary<string, string> dictionary = new SortedDictionary<string, string>();
                    foreach (var f in verificationCode.GetType().GetFields())
                    {
                        if (f.Name == "signature") { dictionary.Add("appKey", Struct.appKey); continue; }
                        dictionary.Add(f.Name, f.GetValue(verificationCode).ToString());
                    }
                    //添加签名信息
                    verificationCode.signature = Public.SHA(Public.GetSignContent(dictionary));
                    #endregion
                    #region 获得返回信息
                    NameValueCollection param = new NameValueCollection();
                    //添加键值对
                    foreach (var f in verificationCode.GetType().GetFields())
                    {
                        param.Add(f.Name, f.GetValue(verificationCode).ToString());
                    }
                    //获取返回信息
                    byte[] returnJson = web.UploadValues(url, "POST", param);
                    //unicode解码，并转化字符串
                    String textReturnValue = Encoding.UTF8.GetString(returnJson);
                    #endregion
                    #region 解析提取信息
                    // Both branches show the server's Reason. The reply is read with the same
                    // RegistrationReturn shape as registration.
                    RegistrationReturn userInformation = JsonConvert.DeserializeObject<RegistrationReturn>(textReturnValue);
                    if (userInformation.Success.ToLower() == "true")
                    {
                        MessageBox.Show(userInformation.Reason);
                    }
                    else { MessageBox.Show(userInformation.Reason); }
                    #endregion
                    #endregion
                }
                catch (Exception ex)
                {
                    // Logged with the SendVerificationCode label. The countdown thread started
                    // above keeps running.
                    SimpleLog_SignIn.Log(language.SendVerificationCode, ex.Message);
                    MessageBox.Show(language.GetVerificationCodeFail);
                }
            }
            else { MessageBox.Show(language.PhoneNumber); }
        }


        /// <summary>
        /// Runs on the background thread. It marks the button busy, then once per second writes the
        /// remaining seconds into the RIS text by replacing "nn". Finally it restores the label and
        /// Tag on the UI thread. With time = 60, the button shows 59 first and 0 last, about 60
        /// seconds after start. A non-int argument throws at the cast, and the catch logs it before
        /// Tag is changed.
        /// </summary>
        void Timer(object time)
        {
            try
            {
                //时间笔记，默认是60s
                int timerRecord = (int)time;
                //当前倒计时暂未结束，防止重复点击，设置为illegal状态
                BtnGetVerificationCode.Tag = "false";
                while (timerRecord > 0)
                {
                    timerRecord--;
                    // From this thread InvokeRequired is true, and Invoke blocks until the UI
                    // thread has set the text. If the form closes mid-countdown, these calls throw
                    // and the catch below logs the exception.
                    if (BtnGetVerificationCode.InvokeRequired)
                    {
                        Action<string> actionDelegate = delegate(string x)
                        {
                            BtnGetVerificationCode.Text = language.RIS.Replace("nn", x);
                        };

                        BtnGetVerificationCode.Invoke(actionDelegate, new object[] { timerRecord.ToString() });
                    }
                    else
                    {
                        BtnGetVerificationCode.Text = language.RIS.Replace("nn", timerRecord.ToString());
                    }
                    // 线程休眠
                    Thread.Sleep(1000);

                }

                Action action = delegate()
                {
                    BtnGetVerificationCode.Text = language.SendVerificationCode;
                    BtnGetVerificationCode.Tag = "true";
                };
                // Runs on the UI thread through the form. Setting Tag back to "true" lets the next
                // click through.
                this.Invoke(action);

            }
            catch (Exception ex)
            {
                SimpleLog_SignIn.Log(ex.Message);
            }


        }

        #region 行业和职业获的省市级联动

        /// <summary>
        /// 是否可以 输入内容
        /// </summary>
        private void CmbIndustry_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every key press is swallowed, so the text can only come from picking a list item.
            e.Handled = true;
        }

        #endregion
        private void CmbIndustry_TextChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which gives "0"; picking the third
            // item gives "3". The first change also turns the designer's gray text black.
            register.trade = (CmbIndustry.SelectedIndex + 1).ToString();
            CmbIndustry.ForeColor = Color.Black;
        }


        /// <summary>
        /// 验证码
        /// </summary>
        private void TxtVerificationCode_TextChanged(object sender, EventArgs e)
        {
            register.code = TxtVerificationCode.Text;
        }
        /// <summary>
        /// 密码
        /// </summary>
        private void TxtPassword_TextChanged(object sender, EventArgs e)
        {
            register.password = TxtPassword.Text;
        }
        /// <summary>
        /// 手机号和验证码
        /// </summary>
        private void TxtPhoneNumber_TextChanged(object sender, EventArgs e)
        {
            // One box feeds both requests: the same text becomes the SMS phone, the registration
            // phone and the userName.
            verificationCode.phone = register.phone = TxtPhoneNumber.Text;
            register.userName = register.phone;
        }
        /// <summary>
        /// 重复密码
        /// </summary>
        private void TxtDuplicatepassword_TextChanged(object sender, EventArgs e)
        {
            register.password = TxtDuplicatepassword.Text;
        }


        /// <summary>
        /// Clears the box only when Tag marks a prompt, so real input survives refocusing. Clearing
        /// raises TextChanged, which copies an empty string into the matching request field.
        /// </summary>
        private void Txt_Enter(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            if (!Convert.ToBoolean(textBox.Tag.ToString())) textBox.Text = "";
            textBox.ForeColor = Color.Black;
            if (textBox.Name == "TxtPassword" || textBox.Name == "TxtDuplicatepassword")
            {
                // ForeColor was set to black just above, so the password boxes always mask input
                // on focus.
                if (textBox.ForeColor == Color.Black) textBox.PasswordChar = '*'; else textBox.PasswordChar = '\0';
            }
        }
        /// <summary>
        /// An empty box gets its prompt back with Tag "false"; any other text sets Tag to "true".
        /// Restoring the prompt raises TextChanged, so the request field again holds the prompt
        /// string.
        /// </summary>
        private void Txt_Leave(object sender, EventArgs e)
        {

            TextBox textBox = (TextBox)sender;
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
            else textBox.Tag = "true";

            if (textBox.Name == "TxtPassword" || textBox.Name == "TxtDuplicatepassword")
            {
                // Gray prompt text stays readable, while black user text in the password boxes is
                // shown as '*'.
                if (textBox.ForeColor == Color.Black) textBox.PasswordChar = '*'; else textBox.PasswordChar = '\0';
            }
        }
        #endregion
    }
}
