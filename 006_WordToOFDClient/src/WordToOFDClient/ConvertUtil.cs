/*
 * Static helpers for a Word-to-PDF/OFD converter. ConvertWord routes each request either to the
 * local document library (ConvertWord_local) or to an HTTP conversion service (ConvertWord_web),
 * and turns any failure into an empty result path. The web path builds a JSON request,
 * Base64-encodes it and parses the JSON reply with the helpers here. A static path-to-state
 * dictionary holds per-file status, and the remaining helpers filter, list, move and measure
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Spire.Doc;
using System.Web;

namespace WordToOFDClient
{
    public class ConvertUtil
    {
        /// <summary>
        /// Base address for ConvertWord_web, which appends the endpoint name "ConvertWord" to it.
        /// </summary>
        private static string url = "http://localhost:53618/"; //简易测试用云平台 API

        #region json

        /// <summary>
        /// 返回一个JSON格式的数据
        /// </summary>
        public static string JsonObject(Object o)
        {
            // Null-valued properties are left out of the indented JSON, so an anonymous request
            // object with a null member produces no key for it.
            var jsetting = new JsonSerializerSettings();
            jsetting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(o, Formatting.Indented, jsetting);
        }

        public static JObject GetJObjectFromJson(string args)
        {
            // Strips the 9-character "jsondata:" prefix when present. The cast throws if the
            // top-level JSON value is not an object.
            if (args.StartsWith("jsondata:")) { args = args.Substring(9); }
            return (JObject)JsonConvert.DeserializeObject(args);
        }

        #endregion json

        public static bool IsFileOpen(string filename)
        {
            // Opening for exclusive read/write succeeds only when no other handle blocks it. A
            // missing file reports false, and any other exception from opening reports true.
            try
            {
                //Just opening the file
                using (FileStream curFile =
                   new FileStream(filename, FileMode.Open, FileAccess.ReadWrite))
                {
                    curFile.Close();
                    return false; //file is not locked
                }
            }
            catch (FileNotFoundException)
            {
                return false; //no such file, so not locked
            }
            catch (Exception ex)
            {
                return true; //file is locked
            }
        }

        public static bool IsAllowFile(string fileName)
        {
            // Matching ignores case because of ToLower, so "A.DOCX" passes. A name with no
            // extension yields "" and is rejected.
            string[] allowExts = new string[] { ".doc", ".docx", ".wps", ".rtf", ".html" };
            var extName = Path.GetExtension(fileName).ToLower();
            foreach (var item in allowExts)
            {
                if (extName == item) return true;
            }
            return false;
        }

        /// <summary>
        /// 修改文件扩展名
        /// </summary>
        public static string ReplaceExtName(string fileName, string newExt)
        {
            return Path.ChangeExtension(fileName, newExt);
        }

        public static string SaveFile(string sourceFile, string destFile, bool overwrite = false)
        {
            // When the paths are equal, nothing is moved and the path is returned as is.
            if (sourceFile == destFile) return destFile;
            try
            {
                if (File.Exists(destFile))
                {
                    if (overwrite)
                    {
                        File.Delete(destFile);
                    }
                    else
                    {
                        // With overwrite false, an existing "x.ofd" leads to a move to "x_" plus a
                        // 14-digit yyyyMMddHHmmss stamp plus ".ofd". If that name also exists,
                        // File.Move throws and the method returns "".
                        var timestr = DateTime.Now.ToString("yyyyMMddHHmmss");
                        var extname = Path.GetExtension(destFile);
                        destFile = destFile.Substring(0, destFile.Length - extname.Length);
                        var sb = new StringBuilder();
                        sb.Append(destFile);
                        sb.Append("_");
                        sb.Append(timestr);
                        sb.Append(extname);
                        destFile = sb.ToString();
                    }
                    File.Move(sourceFile, destFile);
                }
                else
                {
                    File.Move(sourceFile, destFile);
                }
                return destFile;
            }
            catch (Exception ex)
            {
                // On any failure the source is left in place where the move did not happen, and ""
                // tells the caller the save failed.
                SystemLogger.Log("SaveFile", ex);
                return "";
            }
        }

        private static string ReplaceBase64Symbols(string strBuff)
        {
            strBuff = strBuff.Replace("%2B", "+");
            strBuff = strBuff.Replace("%2F", "/");
            strBuff = strBuff.Replace("%3D", "=");
            return strBuff;
        }

        public static string StringToBase64String(string str)
        {
            // Encodes the text as UTF-8 bytes, then as Base64. Base64StringToString reverses this
            // exactly.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        public static string Base64StringToString(string b64String)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(b64String));
        }

        public static long GetFileSize(string filePath)
        {
            FileInfo dataFile = new FileInfo(filePath);
            // Integer division truncates, so 1500 bytes gives 1 and anything under 1024 bytes
            // gives 0.
            return dataFile.Length / 1024;
        }

        /// <summary>
        /// 获取授权
        /// </summary>
        public static string GetLicense()
        {
            string license = "YOUR_SPIRE_DOC_LICENSE_KEY";
            return license;
        }

        #region 文件状态

        /// <summary>
        /// Static and shared across all callers, keyed by exact path string using the default
        /// case-sensitive comparison. Entries persist until ResetFileState clears them.
        /// </summary>
        private static Dictionary<string, string> dictFileState = new Dictionary<string, string>();

        public static string GetFileState(string filePath)
        {
            // Paths never updated report this fixed default state.
            string state = "待转换";
            if (dictFileState.ContainsKey(filePath))
            {
                state = dictFileState[filePath];
            }
            return state;
        }

        public static void UpdateFileState(string filePath, string fileState)
        {
            // Inserts or overwrites, so repeated updates for one path keep only the latest state.
            if (dictFileState.ContainsKey(filePath))
            {
                dictFileState[filePath] = fileState;
            }
            else
            {
                dictFileState.Add(filePath, fileState);
            }
        }

        public static void ResetFileState()
        {
            dictFileState.Clear();
        }

        public static bool ExistFileState(string fileState)
        {
            // Substring match: returns true if any stored state contains the given text, not only
            // exact equality.
            foreach (var state in dictFileState.Values)
            {
                if (state.Contains(fileState)) return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// 递归获取目录下的所有文件
        /// </summary>
        /// <param name="folder"></param>
        public static void GetAllFilesFromDir(string folder, ref List<string> listFiles)
        {
            // Depth-first: subdirectory contents are appended when the subdirectory is met, in
            // enumeration order. The empty catch means an unreadable folder contributes nothing,
            // and the files gathered before the error remain in the list.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(folder);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                foreach (FileSystemInfo file in fileinfo)
                {
                    if (file is DirectoryInfo)//判断是否文件夹
                    {
                        //递归获取子目录下的文件
                        GetAllFilesFromDir(file.FullName, ref listFiles);
                    }
                    else
                    {
                        listFiles.Add(file.FullName);
                    }
                }
            }
            catch { }
        }

        #region Web接口转换

        public static string ConvertWord_web(string wordFilePath, string toFileType)
        {
            try
            {
                toFileType = toFileType.ToLower();
                // The request JSON carries the source path and the lower-cased target type. It is
                // sent Base64-encoded as the body of HttpUtil.GetHttp.
                var request = new { filePath = wordFilePath, toFileType = toFileType };
                string sContent = JsonObject(request);
                string api = url + "ConvertWord";
                string base64Content = StringToBase64String(sContent);
                string result = USBListener.HttpUtil.GetHttp(api, base64Content, "text/html;charset=UTF-8");
                // An empty reply becomes error code -5001. The LocalException catch below rethrows
                // it without logging.
                if (string.IsNullOrEmpty(result)) throw new LocalException(-5001, "无法从签章服务获取数据");
                JObject obj = ConvertUtil.GetJObjectFromJson(result);
                // A reply without filePath yields "", which Base64-decodes to "", so the caller
                // gets an empty path.
                string converFile = (obj["filePath"] == null) ? "" : (obj["filePath"].ToString());
                //这里需要Base64解码，签章web的问题
                converFile = Base64StringToString(converFile);
                return converFile;
            }
            catch (LocalException ex) { throw ex; }
            catch (Exception ex)
            {
                SystemLogger.Log("ConvertWord_web", ex);
                throw ex;
            }
        }

        #endregion Web接口转换

        public static string ConvertWord_local(string wordFile, string toFileType)
        {
            string outName = "";

            //大于200M的使用剪切文件的, 小于200M的使用剪切流的
            long sizeLimit = 204800000L;

            // The document object is closed in the finally block, so it is released on success and
            // on every exception.
            Document doc = new Document();
            try
            {
                toFileType = toFileType.ToLower();
                // Target type is case-insensitive. The output sits beside the source with its
                // extension replaced, for example "a.docx" becomes "a.pdf", and anything other
                // than pdf or ofd raises LocalException -1.
                if (toFileType == "pdf")
                {
                    outName = ConvertUtil.ReplaceExtName(wordFile, ".pdf");
                }
                else if (toFileType == "ofd")
                {
                    outName = ConvertUtil.ReplaceExtName(wordFile, ".ofd");
                }
                else
                {
                    throw new LocalException(-1, "只支持转换为PDF/OFD文档");
                }

                // Any existing output is deleted before loading, so a failed conversion can leave
                // no output file at all.
                if (File.Exists(outName))
                {
                    File.Delete(outName);
                }

                FileInfo info = new FileInfo(wordFile);
                doc.LoadFromFile(wordFile);
                FileFormat format = toFileType == "pdf" ? FileFormat.PDF : FileFormat.OFD;
                // Sources over 204,800,000 bytes are written straight to disk. Smaller ones are
                // rendered fully into memory and then written in one call, so a 100 MB source
                // needs its whole output held in RAM.
                if (info.Length > sizeLimit)
                {
                    doc.SaveToFile(outName, format);
                }
                else
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        doc.SaveToStream(memStream, format);
                        File.WriteAllBytes(outName, memStream.ToArray());
                    }
                }
            }
            catch (LocalException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Non-LocalException errors are logged before being rethrown; LocalException
                // passes through unlogged.
                SystemLogger.Log("ConvertWord", ex);
                throw ex;
            }
            finally
            {
                doc.Close();
            }

            return outName;
        }

        /// <summary>
        /// 转换Word为PDF或覆盖
        /// </summary>
        /// <param name="wordFile">源文件</param>
        /// <param name="toFileType">转格式 pdf/ofd</param>
        public static string ConvertWord(string wordFile, string toFileType, bool useWeb)
        {
            string outName = "";
            try
            {
                // All exceptions from either path are swallowed here, so callers must treat an
                // empty return as failure; no error code or message reaches them.
                if (useWeb)
                {
                    outName = ConvertWord_web(wordFile, toFileType);
                }
                else
                {
                    outName = ConvertWord_local(wordFile, toFileType);
                }
            }
            catch
            {
                outName = "";
            }
            return outName;
        }
    }
}
