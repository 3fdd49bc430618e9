using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SignInHelper;
using Xunit;

namespace SignIn.Tests
{
    public class PublicTests
    {
        [Fact]
        public void SigningRules()
        {
            // The sorted dictionary orders the keys appKey, fun, phone, and GetSignContent joins
            // them as key=value with "&". An empty value still gives "phone=".
            IDictionary<string, string> fields = new SortedDictionary<string, string> { { "fun", "newLogin" }, { "appKey", "k" }, { "phone", "" } };
            Assert.Equal("appKey=k&fun=newLogin&phone=", Public.GetSignContent(fields));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Public.SHA("abc"));
            // Ten seconds after the Unix epoch gives "10", so the timestamp is in whole seconds.
            Assert.Equal("10", Public.GettimeStamp(new DateTime(1970, 1, 1, 0, 0, 10, DateTimeKind.Utc)));
        }

        [Fact]
        public void IsPhoneNumber_AcceptsOnlyElevenDigitMobileNumbers()
        {
            Assert.True(Public.IsPhoneNumber("13800138000"));
            Assert.False(Public.IsPhoneNumber("1380013800"));
            Assert.False(Public.IsPhoneNumber("1380013800a"));
            // Eleven digits alone are not enough: the digits after the leading 1 are checked too.
            Assert.False(Public.IsPhoneNumber("12800138000"));
            Assert.False(Public.IsPhoneNumber("Phone number"));
            // Null gives false rather than an exception.
            Assert.False(Public.IsPhoneNumber(null));
        }
    }

    public class LanguageTests
    {
        /// <summary>
        /// Touching Ui runs its static constructor, which puts SignInLanguge.xml in place before
        /// any texts load.
        /// </summary>
        public LanguageTests() { Ui.Start(); }

        [Fact]
        public void GetXMLValue_LoadsEveryTextInBothLanguages()
        {
            // The fields are read with a null target below, so each one is static.
            FieldInfo[] texts = typeof(language).GetFields();
            language.GetXMLValue("zh");
            Assert.Equal("邮箱", language.Account);
            Assert.All(texts, f => Assert.False(string.IsNullOrEmpty((string)f.GetValue(null)), f.Name));
            language.GetXMLValue("en");
            Assert.Equal("E-mail", language.Account);
            Assert.All(texts, f => Assert.False(string.IsNullOrEmpty((string)f.GetValue(null)), f.Name));
            Assert.Contains("nn", language.RIS);
            Assert.Equal("en-US", LanguageAdmin.LanguageMappingTable("en"));
            Assert.Equal("zh-CN", LanguageAdmin.LanguageMappingTable("zh"));
        }

        [Fact]
        public void LanguageAdmin_ReadsAndUpdatesTheAccountFile()
        {
            string path = Path.GetTempFileName();
            // The copy keeps the account file next to the tests unchanged by updateinfo.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccountPassword.xml"), path, true);
            Assert.Equal("false", LanguageAdmin.Read(path, "/AccountPassword/AutomaticLogon", ""));
            LanguageAdmin.updateinfo(path, "/AccountPassword/Account", "", "someone@example.com");
            Assert.Equal("someone@example.com", LanguageAdmin.Read(path, "/AccountPassword/Account", ""));
            // A path with no matching node reads as the empty string.
            Assert.Equal("", LanguageAdmin.Read(path, "/AccountPassword/Missing", ""));
            File.Delete(path);
        }
    }

    public class JsonTests
    {
        [Fact]
        public void GetjsonText_FillsTheProductList()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "{\"code\":0,\"message\":\"ok\",\"data\":[{\"id\":7,\"name\":\"打印机 P1\",\"img_url\":\"p1.png\",\"state\":\"1\",\"data\":[{\"id\":1,\"name\":\"v1\",\"state\":\"1\"}]}]}");
            // GetjsonText takes a URI, so the temporary file is passed as a file: URI.
            Json.GetjsonText(new Uri(path).AbsoluteUri);
            Assert.Equal("打印机 P1", Json.data.Single().name); // UTF-8, whatever the machine's code page
            Assert.Equal("v1", Json.data.Single().data.Single().name);
            File.Delete(path);
        }
    }
}
