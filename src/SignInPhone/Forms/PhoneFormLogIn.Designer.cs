namespace SignInPhone.Forms
{
    partial class PhoneFormLogIn
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhoneFormLogIn));
            this.BtnRegister = new System.Windows.Forms.Button();
            this.AutomaticLogon = new System.Windows.Forms.CheckBox();
            this.BtnForgetPassword = new System.Windows.Forms.Button();
            this.BtnSignIn = new System.Windows.Forms.Button();
            this.ButEmailLogIn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.customForm = new CustomFormStyle.CustomForm();
            this.CloseWindow = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.TxtPassword = new System.Windows.Forms.TextBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.TxtPhoneNumber = new System.Windows.Forms.TextBox();
            this.panel5.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // BtnRegister
            // 
            resources.ApplyResources(this.BtnRegister, "BtnRegister");
            this.BtnRegister.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.BtnRegister.FlatAppearance.BorderSize = 0;
            this.BtnRegister.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.BtnRegister.Name = "BtnRegister";
            this.BtnRegister.UseVisualStyleBackColor = true;
            this.BtnRegister.Click += new System.EventHandler(this.BtnRegister_Click);
            // 
            // AutomaticLogon
            // 
            resources.ApplyResources(this.AutomaticLogon, "AutomaticLogon");
            this.AutomaticLogon.Name = "AutomaticLogon";
            this.AutomaticLogon.UseVisualStyleBackColor = true;
            // 
            // BtnForgetPassword
            // 
            resources.ApplyResources(this.BtnForgetPassword, "BtnForgetPassword");
            this.BtnForgetPassword.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.BtnForgetPassword.FlatAppearance.BorderSize = 0;
            this.BtnForgetPassword.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.BtnForgetPassword.Name = "BtnForgetPassword";
            this.BtnForgetPassword.UseVisualStyleBackColor = true;
            this.BtnForgetPassword.Click += new System.EventHandler(this.BtnForgetPassword_Click);
            // 
            // BtnSignIn
            // 
            resources.ApplyResources(this.BtnSignIn, "BtnSignIn");
            this.BtnSignIn.FlatAppearance.BorderSize = 0;
            this.BtnSignIn.ForeColor = System.Drawing.Color.White;
            this.BtnSignIn.Name = "BtnSignIn";
            this.BtnSignIn.UseVisualStyleBackColor = false;
            this.BtnSignIn.Click += new System.EventHandler(this.BtnSignIn_Click);
            // 
            // ButEmailLogIn
            // 
            resources.ApplyResources(this.ButEmailLogIn, "ButEmailLogIn");
            this.ButEmailLogIn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.ButEmailLogIn.FlatAppearance.BorderSize = 0;
            this.ButEmailLogIn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.ButEmailLogIn.Name = "ButEmailLogIn";
            this.ButEmailLogIn.UseVisualStyleBackColor = true;
            this.ButEmailLogIn.Click += new System.EventHandler(this.ButEmailLogIn_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // customForm
            // 
            resources.ApplyResources(this.customForm, "customForm");
            this.customForm.BackColor = System.Drawing.Color.Transparent;
            this.customForm.Name = "customForm";
            this.customForm.ShowSizeGrid = false;
            // 
            // CloseWindow
            // 
            resources.ApplyResources(this.CloseWindow, "CloseWindow");
            this.CloseWindow.BackgroundImage = global::SignIn.Properties.Resources.SignIn_Close_n;
            this.CloseWindow.Name = "CloseWindow";
            this.CloseWindow.Click += new System.EventHandler(this.CloseWindow_Click);
            // 
            // panel5
            // 
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.BackgroundImage = global::SignIn.Properties.Resources.SignIn_ComBg;
            this.panel5.Controls.Add(this.panel2);
            this.panel5.Controls.Add(this.TxtPassword);
            this.panel5.Name = "panel5";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackgroundImage = global::SignIn.Properties.Resources.SignIn_Password;
            this.panel2.Name = "panel2";
            // 
            // TxtPassword
            // 
            resources.ApplyResources(this.TxtPassword, "TxtPassword");
            this.TxtPassword.BackColor = System.Drawing.Color.White;
            this.TxtPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtPassword.Name = "TxtPassword";
            this.TxtPassword.TextChanged += new System.EventHandler(this.TxtPassword_TextChanged);
            this.TxtPassword.Enter += new System.EventHandler(this.Txt_Enter);
            this.TxtPassword.Leave += new System.EventHandler(this.Txt_Leave);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.BackgroundImage = global::SignIn.Properties.Resources.SignIn_ComBg;
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.TxtPhoneNumber);
            this.panel3.Name = "panel3";
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.BackgroundImage = global::SignIn.Properties.Resources.SignIn_Phone;
            this.panel4.Name = "panel4";
            // 
            // TxtPhoneNumber
            // 
            resources.ApplyResources(this.TxtPhoneNumber, "TxtPhoneNumber");
            this.TxtPhoneNumber.BackColor = System.Drawing.Color.White;
            this.TxtPhoneNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtPhoneNumber.Name = "TxtPhoneNumber";
            this.TxtPhoneNumber.TextChanged += new System.EventHandler(this.TxtPhoneNumber_TextChanged);
            this.TxtPhoneNumber.Enter += new System.EventHandler(this.Txt_Enter);
            this.TxtPhoneNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtPhoneNumber_KeyPress);
            this.TxtPhoneNumber.Leave += new System.EventHandler(this.Txt_Leave);
            // 
            // PhoneFormLogIn
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ButEmailLogIn);
            this.Controls.Add(this.CloseWindow);
            this.Controls.Add(this.BtnRegister);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.AutomaticLogon);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.BtnForgetPassword);
            this.Controls.Add(this.BtnSignIn);
            this.Controls.Add(this.customForm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PhoneFormLogIn";
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel CloseWindow;
        private System.Windows.Forms.TextBox TxtPassword;
        private System.Windows.Forms.TextBox TxtPhoneNumber;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox AutomaticLogon;
        private System.Windows.Forms.Button BtnSignIn;
        private System.Windows.Forms.Button BtnRegister;
        private System.Windows.Forms.Button BtnForgetPassword;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Button ButEmailLogIn;
        private System.Windows.Forms.Label label1;
        private CustomFormStyle.CustomForm customForm;
    }
}
