/*
 * Wraps Newtonsoft JSON serialization, file logging and plain HTTP POST/GET so the program can
 * send commands to a local service over loopback. GetUserCertList and SetConfigType each serialize
 * an anonymous command object compactly and POST it to obvavanUrl as text/plain. They then
 * deserialize the reply against a template object and treat ErrorCode "00000000" as success.
 * SetUKeyConfig turns a certificate-type string into a flag word for SetConfigType, and ClearStamp
 * sends a GET to a path under the same base URL. The HTTP helpers log failures to USBListener.log
 * and rethrow WebExceptions to these callers.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace USBListener
{
    /// <summary>
    /// Template for replies to configuration commands; Newtonsoft fills the public fields whose
    /// names match JSON keys, and SetConfigType reads only ErrorCode.
    /// </summary>
    public class ReturnInfo
    {
        public string ErrorCode;
        public string ErrorMsg;
        public int code;
        public int Status;
    }

    class HttpUtil
    {
        /// <summary>
        /// Base address that receives every command POST in this class and is the prefix for the
        /// ClearStamp GET.
        /// </summary>
        static string obvavanUrl = "http://127.0.0.1:55661";
        static string stampUrl = "http://localhost:53618";

        /// <summary>
        /// json序列化，默认空对象为null
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string SerializeObject(object o)
        {
            // Properties holding null are left out of the output instead of being written as null,
            // and the text is indented; the overload below lets callers ask for compact output for
            // request bodies.
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(o, Formatting.Indented, jsonSerializerSettings);
        }

        public static string SerializeObject(object o, Formatting format)
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(o, format, jsonSerializerSettings);
        }

        /// <summary>
        /// json反序列化成指定对象
        /// </summary>
        /// <param name="json"></param>
        /// <param name="anonymousTypeObject"></param>
        /// <returns></returns>
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            // The second argument only supplies the target type, including anonymous types, and
            // Newtonsoft returns a new instance, so callers must assign the result, as in p =
            // DeserializeAnonymousType(json, p).
            return JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
        }

        /// <summary>
        /// 写入文件，覆盖原有内容
        /// </summary>
        /// <param name="msg"></param>
        public static void Log(string msg, string filePath)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the file holds only the latest
                // msg; any failure, such as a bad path or a locked file, is dropped by the empty
                // catch.
                FileStream f = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                StreamWriter s = new StreamWriter(f);
                s.Write(msg);
                s.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 记录日志，如果文件超过1m删除该文件
        /// </summary>
        /// <param name="msg"></param>
        public static void Log(string msg)
        {
            // Relative path, so the log is written to the process working directory.
            string filePath = "USBListener.log";
            try
            {
                long fsize = 0;
                if (File.Exists(filePath))
                {
                    FileInfo fi = new FileInfo(filePath);
                    // Integer division gives the size in KiB, and the file is recreated only when
                    // it exceeds 1024 KiB: 1,049,600 bytes gives 1025 and truncates, while exactly
                    // 1,048,576 bytes gives 1024 and still appends.
                    fsize = fi.Length / 1024;
                }

                FileStream f = null;
                if (fsize > 1024)
                {
                    f = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                }
                else
                {
                    f = new FileStream(filePath, FileMode.Append, FileAccess.Write);
                }
                StreamWriter s = new StreamWriter(f);
                // Each entry starts with a millisecond timestamp and ends with CRLF; a write
                // failure is swallowed below, so logging never throws to callers.
                msg = string.Format("{0}  {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"), msg);
                s.Write(msg);
                s.Write("\r\n");
                s.Close();
            }
            catch { }
        }

        public static string GetErrorString(Exception ex)
        {
            // Error replies carry code -101 and the exception text; GetSuccessString uses code 0,
            // and both come out as indented JSON from SerializeObject.
            var o = new { code = -101, message = ex.Message };
            return SerializeObject(o);
        }

        public static string GetSuccessString()
        {
            var o = new { code = 0, message = "success" };
            return SerializeObject(o);
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string PostHttp(string url, string body, string contentType, Dictionary<string, string> header = null)
        {
            string returnInfo = string.Empty;
            try
            {
                // Headers are set first, then the UTF-8 body is written with an explicit
                // ContentLength, then the whole response is read as UTF-8 text; a non-success HTTP
                // status surfaces as a WebException from GetResponse, which is logged with a
                // PostHttp prefix and rethrown.
                HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
                int timeout = 30000; //超时30s，GDCA和电信各有各的timeout逻辑
                webRequest.ContentType = contentType;
                webRequest.Method = "POST";
                webRequest.Timeout = timeout;
                if (header != null)
                {
                    foreach (var item in header)
                    {
                        webRequest.Headers.Add(item.Key, item.Value);
                    }
                }
                // ContentLength must be the byte count, not the character count; for example a
                // body of one Chinese character is 3 bytes in UTF-8.
                byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(body);
                webRequest.ContentLength = requestBytes.Length;
                Stream requestStream = webRequest.GetRequestStream();
                requestStream.Write(requestBytes, 0, requestBytes.Length);
                requestStream.Close();

                using (HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                {
                    returnInfo = streamReader.ReadToEnd();
                    streamReader.Close();
                    httpWebResponse.Close();
                }

            }
            catch (WebException webEx)
            {
                Log("PostHttp" + webEx.Message);
                throw webEx;
            }
            catch (Exception ex)
            {
                Log("PostHttp" + ex.Message);
                throw ex;
            }
            return returnInfo;
        }

        public static string GetHttp(string url, string postDataStr, string contentType, Dictionary<string, string> header = null)
        {
            string returnInfo = string.Empty;
            try
            {
                // An empty postDataStr leaves url unchanged; otherwise the string is appended
                // verbatim after '?', as in url?a=1&b=2.
                HttpWebRequest request = WebRequest.Create(url + (postDataStr == "" ? "" : "?") + postDataStr) as HttpWebRequest;
                int timeout = 30000; //超时30s，GDCA和电信各有各的timeout逻辑
                request.ContentType = contentType;
                request.Method = "GET";
                request.Timeout = timeout;
                request.KeepAlive = true;
                if (header != null)
                {
                    foreach (var item in header)
                    {
                        request.Headers.Add(item.Key, item.Value);
                    }
                }
                HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();
                StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.GetEncoding("utf-8"));
                returnInfo = streamReader.ReadToEnd();
                streamReader.Close();
            }
            catch (WebException webEx)
            {
                Log("GetHttp" + webEx.Message);
                throw webEx;
            }
            catch (Exception ex)
            {
                // Only WebException is rethrown; any other exception is just logged here, and the
                // method returns an empty string.
                Log("GetHttp" + ex.Message);
            }
            return returnInfo;
        }

        /// <summary>
        /// 获取证书列表：
        ///  dwProp: 5
        /// </summary>
        public static List<string> GetUserCertList()
        {
            // Sends command 5 and returns Result when ErrorCode is "00000000", and an empty list
            // for any other code; a transport or parse failure is logged and returns null, so
            // callers must check both null and empty.
            try
            {
                //读取证书base64信息
                var o = new { cmdtype = 5, gettype = 0 };
                string postData = SerializeObject(o, Formatting.None);
                string returnInfo = PostHttp(obvavanUrl, postData, "text/plain;charset=UTF-8");
                var p = new { ErrorCode = "", ErrorMsg = "", Result = new List<string>(), status = 1 };
                p = DeserializeAnonymousType(returnInfo, p);
                List<string> certList = new List<string>();
                if (p.ErrorCode == "00000000")
                    certList = p.Result;
                return certList;
            }
            catch (Exception ex)
            {
                Log("GetUserCertList" + ex.Message);
                return null;
            }
        }

        public static bool SetConfigType(uint value, bool bPfx = false)
        {
            // Sends command 43 and returns true only for ErrorCode "00000000"; any exception gives
            // false.
            try
            {
                object o;
                // bPfx sends the fixed pair ctype 20, configvalue 1 and ignores value; otherwise
                // ctype 11 carries the flag word.
                if (bPfx)
                {
                    o = new { cmdtype = 43, ctype = 20, configvalue = 1 };
                }
                else
                {
                    o = new { cmdtype = 43, ctype = 11, configvalue = value };
                }
                string postData = SerializeObject(o, Formatting.None);

                string returnInfo = PostHttp(obvavanUrl, postData, "text/plain;charset=UTF-8");
                ReturnInfo info = new ReturnInfo();
                info = DeserializeAnonymousType(returnInfo, info);

                return info.ErrorCode == "00000000";
            }
            catch { return false; }
        }

        /// <summary>
        /// 设置证书类型
        /// CertType: OBVAVAN（精灵标证书）、CSPCert（精灵标CSP）、MoreCA（证书链，电信云证书）
        /// </summary>
        public static void SetUKeyConfig(string CertType = "OBVAVAN")
        {
            try
            {
                // CSPCert takes the bPfx branch in SetConfigType, so the flag value computed below
                // is not sent for that type.
                bool bPfx = (CertType == "CSPCert");
                // The flags are single bits combined with OR: the default is bit 21 alone
                // (0x00200000), while MoreCA sends bits 20 and 3, 0x00100000 | 0x00000008 =
                // 0x00100008.
                uint OBVAVAN_UKEY_OPT_SILENCE_CLOSECERTLIST = 1u << 3; //0x00000008
                uint OBVAVAN_UKEY_OPT_DISCERN_LOCAL_CERTS = 1u << 20; //0x00100000
                uint OBVAVAN_UKEY_OPT_FILTER_MOUNT_DISK = 1u << 21; //0x00200000

                uint value = OBVAVAN_UKEY_OPT_FILTER_MOUNT_DISK;//只读取类型为精灵标的UKey盘符证书
                if (CertType == "MoreCA")
                {
                    value = OBVAVAN_UKEY_OPT_DISCERN_LOCAL_CERTS | OBVAVAN_UKEY_OPT_SILENCE_CLOSECERTLIST;
                }
                SetConfigType(value, bPfx);
            }
            catch (Exception ex)
            {
                Log("SetUKeyConfig" + ex.Message);
            }

        }

        /// <summary>
        /// 清除盖章卡槽缓存
        /// </summary>
        public static void ClearStamp()
        {
            string url = "/ClearUkeyStamp";
            string fullUrl = obvavanUrl + url;
            // GetHttp rethrows WebException and nothing here catches it, so a network failure
            // reaches the caller; MessageForm.WndProc swallows it.
            GetHttp(fullUrl, "", "text/plain;charset=UTF-8");
        }
    }
}
