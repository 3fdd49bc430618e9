/*
 * Stand-in for the sign-in web service that the SignIn library posts to. The real service is
 * outside this project; this one keeps accounts and codes in memory, prints every code it
 * "sends" by e-mail or SMS on its console, and answers in the JSON shapes of SignInHelper.Json.
 * Usage: SignInServer.exe [prefix] [appKey], by default http://localhost:8080/api/ and the key
 * of the example host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace SignInServer
{
    public class Program
    {
        class Account
        {
            public string Password;
            public string UserId;
        }

        static readonly object gate = new object();
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        /// <summary>The last code sent to each e-mail address or phone number.</summary>
        public static readonly Dictionary<string, string> Codes = new Dictionary<string, string>();
        static readonly Random random = new Random();

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/api/";
            Start(prefix, args.Length > 1 ? args[1] : "signin-example-key");
            Console.WriteLine("Sign-in service stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on prefix in the background, checking signatures with appKey.</summary>
        public static HttpListener Start(string prefix, string appKey)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    string reply;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        reply = JsonConvert.SerializeObject(Answer(Parse(reader.ReadToEnd()), appKey));
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static Dictionary<string, string> Parse(string form)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            return fields;
        }

        static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }

        static object Reply(bool success, string reason, object data = null)
        {
            return new { Success = success ? "true" : "false", ResultCode = success ? "0" : "1", Reason = reason, data };
        }

        /// <summary>The same content the library signs: every field but signature, plus appKey, sorted by name.</summary>
        static string Signature(Dictionary<string, string> fields, string appKey)
        {
            SortedDictionary<string, string> signed = new SortedDictionary<string, string>();
            foreach (KeyValuePair<string, string> field in fields)
                if (field.Key != "signature") signed.Add(field.Key, field.Value);
            signed.Add("appKey", appKey);
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(string.Join("&", signed.Select(p => p.Key + "=" + p.Value))));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        static object Answer(Dictionary<string, string> fields, string appKey)
        {
            if (Field(fields, "signature") != Signature(fields, appKey))
                return Reply(false, "signature error");
            // accountType 2 is an e-mail account, 1 a phone account
            string address = Field(fields, "accountType") == "2" ? Field(fields, "email") : Field(fields, "phone");
            lock (gate)
            {
                Account account;
                accounts.TryGetValue(address, out account);
                switch (Field(fields, "fun"))
                {
                    case "sendEmail":
                        return SendCode(Field(fields, "email"));
                    case "smsValidate":
                        return SendCode(Field(fields, "phone"));
                    case "getTrade":
                        return Reply(true, "", new[] { "Manufacturing", "Education", "Retail", "Other" }.Select((name, i) => new { id = i + 1, name }));
                    case "newLogin":
                        if (account == null || account.Password != Field(fields, "password"))
                            return Reply(false, "wrong account or password");
                        return Reply(true, "signed in", new { userid = account.UserId, head_pic = "head_" + account.UserId + ".png" });
                    case "newestRegister":
                        if (account != null)
                            return Reply(false, address + " is already registered");
                        if (!UseCode(address, Field(fields, "code")))
                            return Reply(false, "wrong verification code");
                        accounts[address] = new Account { Password = Field(fields, "password"), UserId = (accounts.Count + 1).ToString() };
                        return Reply(true, "registered");
                    case "newEditUserPwd":
                        if (account == null)
                            return Reply(false, address + " is not registered");
                        if (!UseCode(address, Field(fields, "code")))
                            return Reply(false, "wrong verification code");
                        account.Password = Field(fields, "newPwd");
                        return Reply(true, "password changed");
                    default:
                        return Reply(false, "unknown fun");
                }
            }
        }

        static object SendCode(string address)
        {
            string code = random.Next(0, 1000000).ToString("D6");
            Codes[address] = code;
            Console.WriteLine("code for " + address + ": " + code);
            return Reply(true, "A verification code was sent to " + address);
        }

        static bool UseCode(string address, string code)
        {
            string sent;
            return Codes.TryGetValue(address, out sent) && sent == code && Codes.Remove(address);
        }
    }
}
