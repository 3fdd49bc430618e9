using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace SignInHelper
{
    /// <summary>
    /// 公共方法：服务地址、登录结果和请求签名
    /// </summary>
    public class Public
    {
        /// <summary>
        /// The sign-in service that every request posts to; set from the urlRegister setting,
        /// which a host's .exe.config can override.
        /// </summary>
        public static string urlRegister = SignIn.Properties.Settings.Default.urlRegister;

        public static string userId;
        public static string head_pic;

        //时间戳（秒）
        public static string GettimeStamp(DateTime time)
        {
            return ((long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }

        //拼接签名内容 key=value&key=value
        public static string GetSignContent(IDictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Select(p => p.Key + "=" + p.Value));
        }

        //SHA1 加密，小写十六进制
        public static string SHA(string content)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(content));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        //验证手机号码（中国大陆 11 位）
        public static bool IsPhoneNumber(string phone)
        {
            return phone != null && Regex.IsMatch(phone, @"^1[3-9][0-9]{9}$");
        }
    }
}
