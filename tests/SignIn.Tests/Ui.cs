using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SignIn;
using SignInHelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SignIn.Tests
{
    /// <summary>
    /// Drives the library's dialogs as a person would: the stand-in service runs in this process,
    /// each scenario runs on a UI thread of its own, and a Windows Forms timer closes every message
    /// box (recording its text) and runs each step on the dialog in front once it has the step's type.
    /// </summary>
    static class Ui
    {
        public const string AppKey = "test-key";
        public static readonly List<string> Messages = new List<string>();
        static long next = 13900000000;

        static Ui()
        {
            int port;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Public.urlRegister = "http://localhost:" + port + "/api/";
            SignInServer.Program.Start(Public.urlRegister, AppKey);
            // Under Mono the test host's base directory has no trailing separator, so the library's
            // BaseDirectory + "SignInLanguge.xml" names a file beside the output folder: put the texts there.
            string texts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignInLanguge.xml");
            if (texts != AppDomain.CurrentDomain.BaseDirectory + "SignInLanguge.xml")
                File.Copy(texts, AppDomain.CurrentDomain.BaseDirectory + "SignInLanguge.xml", true);
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "signin-tests-" + port)).FullName);
        }

        /// <summary>Starts the stand-in service and places the texts, once.</summary>
        public static void Start() { }

        /// <summary>A new phone number, and a new e-mail address made from it, for each account.</summary>
        public static string NewPhone() { return (Interlocked.Increment(ref next)).ToString(); }
        public static string NewEmail() { return "user" + NewPhone() + "@example.com"; }
        public static string Code(string address) { return SignInServer.Program.Codes[address]; }

        public static KeyValuePair<Type, Action<Form>> On<T>(Action<T> act) where T : Form
        {
            return new KeyValuePair<Type, Action<Form>>(typeof(T), f => act((T)f));
        }

        /// <summary>LogIn.Signin as a host calls it, with the e-mail dialog (en) or the phone dialog (zh).</summary>
        public static bool Signin(bool phone, out string account, out string userId, out string headPic)
        {
            return LogIn.Signin(phone ? "zh" : "en", phone ? "zh-CN" : "en-US", AppKey, "test-app", Color.Teal, out account, out userId, out headPic);
        }

        /// <summary>Runs open on a new UI thread, answering message boxes and running the steps in turn.</summary>
        public static void Run(Action open, params KeyValuePair<Type, Action<Form>>[] steps)
        {
            Messages.Clear();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccountPassword.xml"), "AccountPassword.xml", true);
            Queue<KeyValuePair<Type, Action<Form>>> queue = new Queue<KeyValuePair<Type, Action<Form>>>(steps);
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                bool pending = false;
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    timer.Tick += (s, e) =>
                    {
                        Form[] shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
                        Form box = shown.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                        if (box != null)
                        {
                            Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                            box.Close();
                        }
                        else if (!pending && shown.Length > 0 && queue.Count > 0 && queue.Peek().Key == shown.Last().GetType())
                        {
                            Action<Form> step = queue.Dequeue().Value;
                            Form top = shown.Last();
                            pending = true;
                            top.BeginInvoke(new Action(() =>
                            {
                                pending = false;
                                try { step(top); }
                                catch (Exception ex) { failure = failure ?? ex; }
                            }));
                        }
                    };
                    timer.Start();
                    try { open(); }
                    catch (Exception ex) { failure = failure ?? ex; }
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the dialogs did not finish");
            if (failure != null) throw new Exception("a step failed", failure);
            Assert.Empty(queue);
        }

        /// <summary>Processes messages on this UI thread until done is true.</summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Types into the box as a person does: the box gets the focus, takes the text and loses the focus.</summary>
        public static void Type(Form form, string name, string text)
        {
            Control box = Find<Control>(form, name);
            Raise(box, "OnEnter");
            box.Text = text;
            Raise(box, "OnLeave");
        }

        /// <summary>Raises the control's Click event, as a mouse click does.</summary>
        public static void Click(Form form, string name)
        {
            Raise(Find<Control>(form, name), "OnClick");
        }

        /// <summary>Calls the control's protected On... method, which raises that event.</summary>
        static void Raise(Control control, string method)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
