/*
 * Describes, as nested classes, the JSON replies and request bodies the sign-in helper works with,
 * and fetches one listing over HTTP. GetjsonText calls HttpDownloadText to GET a URL's text,
 * deserializes it as Root with Json.NET and keeps its printerModel list in the static data field,
 * which all callers share. The other nested classes are property bags with no logic; Json.NET
 * binds each property to the JSON key of the same name, so renaming one changes which key fills
 * it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace SignInHelper
{
    public class Json
    {
        //get json
        public class HistoricalVersion
        {
            public int id { get; set; }
            public string name { get; set; }
            public string state { get; set; }
        }
        /// <summary>
        /// A listing is two levels deep: Root.data holds printerModel entries, and each of those
        /// holds its HistoricalVersion entries in its own data list.
        /// </summary>
        public class printerModel
        {
            public int id { get; set; }
            public string name { get; set; }
            public string img_url { get; set; }
            public string state { get; set; }
            public List<HistoricalVersion> data { get; set; }
        }
        public class Root
        {
            public int code { get; set; }
            public string message { get; set; }
            public List<printerModel> data { get; set; }
        }



        /// <summary>
        /// Null until GetjsonText first succeeds, then replaced as a whole on each later success.
        /// </summary>
        public static List<printerModel> data;
        public static void GetjsonText(string url)
        {
            // A network error, an HTTP error or a parse error on the next line propagates to the
            // caller before data is assigned, so data keeps its previous list.
            var jsontext = HttpDownloadText(url);


            // If the body is the JSON literal null, json is null and reading json.data throws.
            var json = JsonConvert.DeserializeObject<Json.Root>(jsontext);
            data = json.data;

        }

        public static string HttpDownloadText(string url)
        {
            // For http and https URLs Create returns an HttpWebRequest, whose GetResponse throws
            // WebException on a non-success status.
            WebRequest webRequest = WebRequest.Create(url);

            webRequest.Method = "GET";
            // This only sets a request header; a GET sends no body, and the header has no effect
            // on how the reply is decoded below.
            webRequest.ContentType = "text/html;charset=UTF-8";

            using WebResponse webResponse = webRequest.GetResponse();

            Stream stream = webResponse.GetResponseStream();
            // The JSON replies are UTF-8, so they are not decoded with the ANSI code page.
            using StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);

            // The using declarations close the reader and response, also when reading throws.
            return streamReader.ReadToEnd();
        }

        //返回数据Json

        public class DownloadLinks
        {
            /// <summary>
            /// code is a string here but an int in Root and Root1; Json.NET fills a string property
            /// from a JSON number as well.
            /// </summary>
            public string code { get; set; }

            public string message { get; set; }

            public List<Route> data { get; set; }
        }
        public class Route
        {

            public int id { get; set; }
            public string name { get; set; }
            public string remark { get; set; }
            public string file { get; set; }
            public string machine { get; set; }

        }


        public class DataItem
        {
            public int id { get; set; }
            public string bd_machine { get; set; }
            public string bd_name { get; set; }
            public string bd_fileaddress { get; set; }
            public string bd_remark { get; set; }
        }

        /// <summary>
        /// Same code, message and data envelope as Root, but its entries are DataItem, whose keys
        /// carry a bd_ prefix.
        /// </summary>
        public class Root1
        {
            public int code { get; set; }
            public string message { get; set; }
            public List<DataItem> data { get; set; }
        }

        //获取下载链接

        public class GetLink
        {
            public string code { get; set; }
            public string message { get; set; }
            /// <summary>
            /// Unlike the other envelopes, data here is a single object with one url, not a list.
            /// </summary>
            public Data5 data { get; set; }
        }

        public class Data5
        {
            public string url { get; set; }
        }




        //上传用户客户 问题

        [Serializable]
        public class Person
        {
            /// <summary>
            /// Starts with the same header fields (requestType, fun, timestamp, signature, appId)
            /// as the request structs in Struct, then the feedback details, all as strings.
            /// </summary>
            public string requestType { get; set; }

            public string fun { get; set; }

            public string timestamp { get; set; }

            public string signature { get; set; }

            public string appId { get; set; }

            public string feedbackTime { get; set; }

            public string userId { get; set; }
            public string contactsPhone { get; set; }
            public string contacts { get; set; }
            public string feedbackType { get; set; }
            public string feedbackContent { get; set; }
            public string productType { get; set; }
            public string mobileInfo { get; set; }
            public string softVersion { get; set; }
            public string systemVersion { get; set; }
        }


        //json返回数据解析
       
        public class RegistrationReturn
        {

            /// <summary>
            /// These replies use Success, ResultCode and Reason instead of code and message, all
            /// held as strings.
            /// </summary>
            public string Success { get; set; }
            public string ResultCode { get; set; }
            public string Reason { get; set; }
            public Data data { get; set; }
        }
        public class Data
        {
            public string code { get; set; }
        }

       

        public class RegistrationReturn1
        {

            public string Success { get; set; }
            public string ResultCode { get; set; }
            public string Reason { get; set; }
            public Data2 data { get; set; }
        }
        public class Data2
        {
            public string code { get; set; }
            public string userid { get; set; }
            public string head_pic { get; set; }
        }



        
        //数据库返回值
        public class GetProvince
        {

            public string Success { get; set; }
            public string ResultCode { get; set; }
            public string Reason { get; set; }
            public List<Data1> data { get; set; }
        }
        public class Data1
        {
            public int id { get; set; }
            public string name { get; set; }
        }


        public class GetFeedbackRecord
        {

            public string Success { get; set; }
            public string ResultCode { get; set; }
            public string Reason { get; set; }
            public List<Data3> data { get; set; }
        }

        public class Data3
        {
            /// <summary>
            /// An int here although Person holds feedbackType as a string; a JSON number or numeric
            /// string binds, any other text makes deserialization throw.
            /// </summary>
            public int feedbackType { get; set; }
            public string feedbackContent { get; set; }
            public string feedbackTime { get; set; }
            public string image { get; set; }
            public string repalayTime { get; set; }
            public string replayContent { get; set; }
            public string sn { get; set; }
            public string status { get; set; }
            public string productType { get; set; }

        }
    }
}
