/*
 * Holds the application credentials as static fields shared by the whole process, and declares the
 * request bodies sent by the sign-in calls. Each request struct repeats the header fields
 * signature, timestamp, requestType, fun and appId, followed by that call's parameters. Being
 * structs, they are copied on assignment, and fields left unset are null for strings and 0 for
 * ints.
 */
using System.Drawing;
namespace SignInHelper
{
    public class Struct
    {
        public Struct() { }
        /// <summary>
        /// Process-wide and empty until assigned; every reader sees the latest assignment.
        /// </summary>
        public static string appKey = "";
        public static string appId = "";
        public static string accountNumber = "";

        /// <summary>
        /// With three arguments FromArgb gives an opaque color: alpha 255, red 199, green 0, blue
        /// 10.
        /// </summary>
        public static Color BackgroundColor = Color.FromArgb(199, 0, 10);

        //获取行业类型
        public struct GetIndustry
        {
            public string signature;
            public string timestamp;
            public string requestType;
            public string fun;
            public string appId;
            /// <summary>
            /// Not stored in the struct: each read returns the current Struct.appKey, so every
            /// GetIndustry value reflects the key at read time, not when it was created.
            /// </summary>
            public string appKey { get { return Struct.appKey; } }
        }
        //获取省市
        public struct GetRegion
        {
            public string signature;
            public string timestamp;
            public string requestType;
            public string fun;
            public string appId;
            /// <summary>
            /// 查询的父ID：查询的省或市的ID，0：查询所有省
            /// </summary>
            public string parent_id;
        }
        //邮箱验证服务
        public struct MailboxVerification
        {
            public string signature;
            public string timestamp;
            public string fun;
            public string requestType;
            public string appId;
            public string email;
            /// <summary>
            /// The trailing underscore is needed because event is a C# keyword.
            /// </summary>
            public int event_;
        }
        public struct Register
        {
            public string signature;
            public string timestamp;
            public string fun;
            public string requestType;
            public string appId;

            public string userName;
            public string password;
            public string phone;
            public int userType;
            public string address;
            public string email;
            public string thirdType;
            public string code;
            public string ip;
            /// <summary>
            /// An int here but a string in ResetPassword, SignIn and SignInEmail.
            /// </summary>
            public int accountType;
            public string head_pic;
            public string province;
            public string city;
            public string trade;
            public string customTrade;
            public int source;
        }


        public struct ResetPassword
        {
            public string signature;
            public string timestamp;
            public string fun;
            public string requestType;
            public string appId;
            public string newPwd;
            public string phone;
            public string email;
            public string accountType;
            public string code;

        }

        public struct SignIn
        {
            public string signature;
            public string timestamp;
            public string requestType;
            public string fun;
            public string appId;
            public string password;
            public string phone;
            public string accountType;
        }
        public struct SignInEmail
        {
            public string signature;
            public string timestamp;
            public string fun;
            public string requestType;
            public string appId;
            public string email;
            public string password;
            /// <summary>
            /// Unlike SignIn, which has phone only, this carries both email and phone alongside the
            /// password.
            /// </summary>
            public string phone;
            public string accountType;
        }


        public struct VerificationCode
        {
            public string signature;
            public string timestamp;
            public string requestType;
            public string fun;
            public string appId;
            public string phone;
            public string smsType;
        }













    }
}
