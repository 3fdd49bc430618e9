/*
 * xUnit tests that walk the sign-in dialogs through whole flows and check the outcome. Each test
 * lists its steps in the order the dialogs appear. Each step pairs a form type with an action that
 * types into or clicks that form's named controls. The tests then assert the flag and out values
 * the sign-in call gave, the list in Ui.Messages and the files written. The static helpers build
 * the common flows (registration by e-mail or phone, sign-in and password reset), so tests chain
 * them with Concat. The e-mail dialogs use the control name TxtPhoneNumber for the address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SignInEmail.Forms;
using SignInHelper;
using SignInPhone.Forms;
using Xunit;

namespace SignIn.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Out targets for every Signin call in a test; when a test makes two calls, only the
        /// second call's values remain.
        /// </summary>
        string account, userId, headPic;

        /// <summary>
        /// The register form is visited in two steps: first the address and the code button, then
        /// the code, the password in both boxes and Register.
        /// </summary>
        static KeyValuePair<Type, Action<Form>>[] RegisterByEmail(string email, string password)
        {
            return new[]
            {
                Ui.On<EmailFormLogIn>(f => Ui.Click(f, "BtnEmailRegister")),
                Ui.On<EmailFormRegister>(f => { Ui.Type(f, "TxtPhoneNumber", email); Ui.Click(f, "BtnGetVerificationCode"); }),
                Ui.On<EmailFormRegister>(f =>
                {
                    Ui.Type(f, "TxtVerificationCode", Ui.Code(email));
                    Ui.Type(f, "TxtPassword", password);
                    Ui.Type(f, "TxtDuplicatepassword", password);
                    Ui.Click(f, "BtnRegister");
                }),
            };
        }

        static KeyValuePair<Type, Action<Form>>[] RegisterByPhone(string phone, string password)
        {
            return new[]
            {
                Ui.On<PhoneFormLogIn>(f => Ui.Click(f, "BtnRegister")),
                Ui.On<PhoneFormRegister>(f =>
                {
                    // Four is the length of the industry list that the SignInServer stub returns
                    // for getTrade; the offline test expects the box empty.
                    Assert.Equal(4, Ui.Find<ComboBox>(f, "CmbIndustry").Items.Count);
                    Ui.Type(f, "TxtPhoneNumber", phone);
                    Ui.Click(f, "BtnGetVerificationCode");
                }),
                Ui.On<PhoneFormRegister>(f =>
                {
                    Ui.Type(f, "TxtVerificationCode", Ui.Code(phone));
                    Ui.Type(f, "TxtPassword", password);
                    Ui.Type(f, "TxtDuplicatepassword", password);
                    Ui.Click(f, "BtnRegister");
                }),
            };
        }

        /// <summary>
        /// Serves both login forms, since each has TxtPhoneNumber, TxtPassword, AutomaticLogon and
        /// BtnSignIn. remember sets the box that makes the dialog store the account.
        /// </summary>
        static KeyValuePair<Type, Action<Form>> SignIn<T>(string address, string password, bool remember = false) where T : Form
        {
            return Ui.On<T>(f =>
            {
                Ui.Type(f, "TxtPhoneNumber", address);
                Ui.Type(f, "TxtPassword", password);
                Ui.Find<CheckBox>(f, "AutomaticLogon").Checked = remember;
                Ui.Click(f, "BtnSignIn");
            });
        }

        /// <summary>
        /// TLogIn and TReset choose the e-mail pair or the phone pair; both reset forms confirm
        /// with BtnSure.
        /// </summary>
        static KeyValuePair<Type, Action<Form>>[] Reset<TLogIn, TReset>(string address, string password) where TLogIn : Form where TReset : Form
        {
            return new[]
            {
                Ui.On<TLogIn>(f => Ui.Click(f, "BtnForgetPassword")),
                Ui.On<TReset>(f => { Ui.Type(f, "TxtPhoneNumber", address); Ui.Click(f, "BtnGetVerificationCode"); }),
                Ui.On<TReset>(f =>
                {
                    Ui.Type(f, "TxtVerificationCode", Ui.Code(address));
                    Ui.Type(f, "TxtPassword", password);
                    Ui.Type(f, "TxtDuplicatepassword", password);
                    Ui.Click(f, "BtnSure");
                }),
            };
        }

        [Fact]
        public void Signin_EmailRegistrationThenSignIn_ReturnsTheAccount()
        {
            string email = Ui.NewEmail();
            bool signedIn = false;
            Ui.Run(() => signedIn = Ui.Signin(false, out account, out userId, out headPic),
                RegisterByEmail(email, "secret12").Concat(new[] { SignIn<EmailFormLogIn>(email, "secret12") }).ToArray());
            // Only the registration message is expected, so a successful sign-in adds none.
            Assert.True(signedIn);
            Assert.Equal(email, account);
            // The out userId must equal what the dialog stored in Public.userId.
            Assert.Equal(Public.userId, userId);
            Assert.NotEmpty(userId);
            Assert.NotEmpty(headPic);
            Assert.Equal(new[] { language.SuccessrRegister }, Ui.Messages);
        }

        [Fact]
        public void Signin_ClosingTheDialog_ReturnsFalseWithEmptyOutputs()
        {
            bool signedIn = true;
            Ui.Run(() => signedIn = Ui.Signin(false, out account, out userId, out headPic),
                Ui.On<EmailFormLogIn>(f =>
                {
                    Assert.Equal("Sign in", Ui.Find<Control>(f, "BtnSignIn").Text); // en keeps the neutral resources
                    Ui.Click(f, "CloseWindow");
                }));
            Assert.False(signedIn);
            // Concatenation treats null as empty, so this holds when each out is null or empty.
            Assert.Equal("", account + userId + headPic);
        }

        [Fact]
        public void RememberedAccount_PrefillsTheNextDialog_AndAWrongPasswordShowsTheReason()
        {
            string email = Ui.NewEmail();
            bool first = false, second = true;
            Ui.Run(() =>
            {
                // Both calls write the same fields. The first, with remember on, stores the
                // account that prefills the second dialog.
                first = Ui.Signin(false, out account, out userId, out headPic);
                second = Ui.Signin(false, out account, out userId, out headPic);
            },
                RegisterByEmail(email, "secret12").Concat(new[]
                {
                    SignIn<EmailFormLogIn>(email, "secret12", remember: true),
                    Ui.On<EmailFormLogIn>(f =>
                    {
                        Assert.Equal(email, Ui.Find<TextBox>(f, "TxtPhoneNumber").Text);
                        Assert.Equal("secret12", Ui.Find<TextBox>(f, "TxtPassword").Text);
                        Assert.True(Ui.Find<CheckBox>(f, "AutomaticLogon").Checked);
                        // A wrong password with the prefilled address shows the reply's reason and
                        // leaves the dialog open for the close step.
                        Ui.Type(f, "TxtPassword", "wrongpass");
                        Ui.Click(f, "BtnSignIn");
                    }),
                    Ui.On<EmailFormLogIn>(f => Ui.Click(f, "CloseWindow")),
                }).ToArray());
            Assert.True(first);
            // The second call ends through CloseWindow, which sets a No result.
            Assert.False(second);
            // The relative path is resolved against the current directory.
            Assert.Contains(email, File.ReadAllText("AccountPassword.xml"));
            // The reason text the SignInServer stub gives for newLogin with a wrong password.
            Assert.Equal("wrong account or password", Ui.Messages.Last());
        }

        [Fact]
        public void EmailPasswordReset_ThenSignInWithTheNewPassword()
        {
            string email = Ui.NewEmail();
            bool signedIn = false;
            Ui.Run(() => signedIn = Ui.Signin(false, out account, out userId, out headPic),
                RegisterByEmail(email, "secret12").Concat(Reset<EmailFormLogIn, EmailFormResetPassword>(email, "newsecret"))
                    .Concat(new[] { SignIn<EmailFormLogIn>(email, "newsecret") }).ToArray());
            Assert.True(signedIn);
            // The reset's success message comes last because the sign-in that follows shows none.
            Assert.Equal(language.SuccessfulRevision, Ui.Messages.Last());
        }

        [Fact]
        public void Signin_PhoneRegistrationThenPhoneSignIn_ReturnsTheAccount()
        {
            string phone = Ui.NewPhone();
            bool signedIn = false;
            Ui.Run(() => signedIn = Ui.Signin(true, out account, out userId, out headPic),
                new[] { Ui.On<PhoneFormLogIn>(f => Assert.Equal("登录", Ui.Find<Control>(f, "BtnSignIn").Text)) } // zh resources
                    .Concat(RegisterByPhone(phone, "secret12")).Concat(new[] { SignIn<PhoneFormLogIn>(phone, "secret12") }).ToArray());
            Assert.True(signedIn);
            Assert.Equal(phone, account);
            Assert.NotEmpty(userId);
            Assert.Equal(language.SuccessrRegister, Ui.Messages.Last());
        }

        [Fact]
        public void PhonePasswordReset_ThenSignInWithTheNewPassword()
        {
            string phone = Ui.NewPhone();
            bool signedIn = false;
            Ui.Run(() => signedIn = Ui.Signin(true, out account, out userId, out headPic),
                RegisterByPhone(phone, "secret12").Concat(Reset<PhoneFormLogIn, PhoneFormResetPassword>(phone, "newsecret"))
                    .Concat(new[] { SignIn<PhoneFormLogIn>(phone, "newsecret") }).ToArray());
            Assert.True(signedIn);
            Assert.Equal(language.SuccessfulRevision, Ui.Messages.Last());
        }

        [Fact]
        public void SwitchFromEmailToPhoneSignInAndBack()
        {
            Ui.Run(() =>
            {
                // The switch to the phone form and back closes each login form without OK, so the
                // call returns false while the e-mail form shown by ButEmailLogIn_Click stays up.
                Assert.False(Ui.Signin(false, out account, out userId, out headPic));
                Ui.Pump(() => Application.OpenForms.OfType<EmailFormLogIn>().Any(f => f.Visible));
                // The phone form closed itself in ButEmailLogIn_Click before showing the e-mail
                // form, so none may remain.
                Assert.Empty(Application.OpenForms.OfType<PhoneFormLogIn>());
                // Closes the modeless e-mail form so it does not remain open after the test.
                Application.OpenForms.OfType<EmailFormLogIn>().Single().Close();
            },
                Ui.On<EmailFormLogIn>(f => Ui.Click(f, "ButPhoneLogIn")),
                Ui.On<PhoneFormLogIn>(f => Ui.Click(f, "ButEmailLogIn")));
        }

        [Fact]
        public void BadInput_IsRefusedWithItsMessage()
        {
            string email = Ui.NewEmail();
            // ab and the 5-character 12345 are refused before any request, each with its own
            // message. Mismatched passwords on the register form give language.Plsbb again before
            // the matching retry reaches the service.
            Ui.Run(() => Ui.Signin(false, out account, out userId, out headPic),
                SignIn<EmailFormLogIn>("ab", "secret12"),
                SignIn<EmailFormLogIn>(email, "12345"),
                Ui.On<EmailFormLogIn>(f => Ui.Click(f, "BtnEmailRegister")),
                Ui.On<EmailFormRegister>(f =>
                {
                    Ui.Type(f, "TxtPhoneNumber", email);
                    Ui.Type(f, "TxtPassword", "secret12");
                    Ui.Type(f, "TxtDuplicatepassword", "secret13");
                    Ui.Click(f, "BtnRegister");
                    Ui.Type(f, "TxtDuplicatepassword", "secret12");
                    Ui.Type(f, "TxtVerificationCode", "000000");
                    // No code was requested for this address, so the SignInServer stub's UseCode
                    // finds none and any digits fail.
                    Ui.Click(f, "BtnRegister");
                    Ui.Click(f, "BtnReturn");
                }),
                Ui.On<EmailFormLogIn>(f => Ui.Click(f, "CloseWindow")));
            Assert.Equal(new[] { language.Peea, language.Plsbb, language.Plsbb, "wrong verification code" }, Ui.Messages);

            // 1380013800 has 10 digits and fails the pattern, and secret12secret123 has 17
            // characters, over the limit of 16; both are refused before the post.
            Ui.Run(() => Ui.Signin(true, out account, out userId, out headPic),
                SignIn<PhoneFormLogIn>("1380013800", "secret12"),
                SignIn<PhoneFormLogIn>("13800138000", "secret12secret123"),
                Ui.On<PhoneFormLogIn>(f => Ui.Click(f, "CloseWindow")));
            Assert.Equal(new[] { language.ErrorPhoneNumber, language.ErrorPassword }, Ui.Messages);
        }

        [Fact]
        public void Offline_FailuresAreLogged_AndRegistrationStillOpens()
        {
            Ui.Start();
            string log = AppDomain.CurrentDomain.BaseDirectory + "SignIn.log"; // where the library writes it
            // Deleted first because the library appends, so the log holds only this test's lines.
            File.Delete(log);
            string service = Public.urlRegister;
            // urlRegister is static and shared, so the finally block restores it for the tests
            // that follow. Here the post fails and the dialog logs the exception.
            Public.urlRegister = "http://localhost:1/api/";
            try
            {
                Ui.Run(() => Ui.Signin(true, out account, out userId, out headPic),
                    SignIn<PhoneFormLogIn>("13800138000", "secret12"),
                    Ui.On<PhoneFormLogIn>(f => Ui.Click(f, "BtnRegister")),
                    Ui.On<PhoneFormRegister>(f =>
                    {
                        Assert.Empty(Ui.Find<ComboBox>(f, "CmbIndustry").Items); // no industries without the service
                        Ui.Click(f, "BtnReturn");
                    }),
                    Ui.On<PhoneFormLogIn>(f => Ui.Click(f, "CloseWindow")));
            }
            finally { Public.urlRegister = service; }
            // 登录 is the title PhoneFormLogIn passes to SimpleLog_SignIn when the post throws.
            Assert.Contains("登录", File.ReadAllText(log));
        }
    }
}
