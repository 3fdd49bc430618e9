/*
 * Appends one line per call to SignIn.log in the application base directory: local time, title,
 * message. The one-argument overload passes an empty title, and a failed write is swallowed.
 */
using System;
using System.IO;

namespace SignInHelper
{
    /// <summary>
    /// 简单日志：每条记录追加一行到程序目录下的 SignIn.log
    /// </summary>
    public class SimpleLog_SignIn
    {
        public static void Log(string message)
        {
            Log("", message);
        }

        public static void Log(string title, string message)
        {
            try
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "SignIn.log",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + title + " " + message + Environment.NewLine);
            }
            catch
            {
                // 日志失败不影响程序
            }
        }
    }
}
