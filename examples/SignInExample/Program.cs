/*
 * The library's example host: one window with one button that opens the sign-in dialog through
 * LogIn.Signin and shows what it returned. Arguments: language and system language, "en en-US"
 * (the e-mail dialog, the default) or "zh zh-CN" (the phone dialog).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SignIn;

namespace SignInExample
{
    static class Program
    {
        // The app key and id that the stand-in service under stubs/SignInServer checks by default.
        const string AppKey = "signin-example-key";
        const string AppId = "signin-example";

        [STAThread]
        static void Main(string[] args)
        {
            string language = args.Length > 0 ? args[0] : "en";
            string systemLanguage = args.Length > 1 ? args[1] : "en-US";
            Form window = new Form { Text = "SignIn example", ClientSize = new Size(360, 120) };
            Label result = new Label { Location = new Point(20, 60), Size = new Size(320, 40) };
            Button button = new Button { Text = "Sign in", Location = new Point(20, 20), Size = new Size(320, 30) };
            button.Click += (sender, e) =>
            {
                string account, userId, headPic;
                bool signedIn = LogIn.Signin(language, systemLanguage, AppKey, AppId, Color.FromArgb(0, 120, 215), out account, out userId, out headPic);
                result.Text = signedIn ? "account " + account + ", user " + userId + ", picture " + headPic : "sign-in failed";
                Console.WriteLine(result.Text);
            };
            window.Controls.Add(button);
            window.Controls.Add(result);
            Application.Run(window);
        }
    }
}
