/*
 * Loads seal records for a certificate from three sources (fixed data slots or named files on the
 * key reached through SafUtil, a TSA web service, or a file on disk), decodes them into
 * OBVAVANStamp objects, and exports their raw data or image to files. Results are cached in static
 * fields: key and disk reads share _LocalStampList, the service fills _CloudStampList, and the
 * last disk read is kept in _fileStamp. GetStampList hands out copies of these caches by source.
 * Key reads first map the certificate to a container, then read slot or file bytes, then try
 * decoders in turn. The cloud path must get a token before it can request seals, and both service
 * replies are unescaped into XML before being parsed as a Map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using EStamper.Token;

namespace CalbeDor
{
    public class StampUtil
    {
        /// <summary>
        /// Stamps from the last key read, slot or named files, and also the list a disk read goes
        /// through; ReadOBVAVANStamp replaces this reference with a decoder's list rather than
        /// filling it.
        /// </summary>
        private static List<OBVAVANStamp> _LocalStampList;
        /// <summary>
        /// Stamps from the last service call; GetCloudStamp assigns a new list each time and
        /// returns this reference itself, so a caller's earlier result is detached from later
        /// calls.
        /// </summary>
        private static List<OBVAVANStamp> _CloudStampList;
        /// <summary>
        /// The first stamp of the last successful GetStampFromFile; it stays null until then, and
        /// ClearSealList does not reset it.
        /// </summary>
        private static OBVAVANStamp _fileStamp = null;

        /// <summary>
        /// Both lists start empty, so GetStampList and ClearSealList never meet a null list before
        /// the first read.
        /// </summary>
        static StampUtil()
        {
            _LocalStampList = new List<OBVAVANStamp>();
            _CloudStampList = new List<OBVAVANStamp>();
        }

        //释放列表;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ClearSealList()
        {
            // Empties both caches, then hands cleanup to CertificateUtil and SafUtil.
            _LocalStampList.Clear();
            _CloudStampList.Clear();
            CertificateUtil.ClearCertAndContainer();
            SafUtil.Dispose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<OBVAVANStamp> GetStampList(string sealType)
        {
            // A new list is returned, so callers can change it without touching the caches, though
            // the stamps in it are the cached objects. An unknown sealType yields it empty, and
            // FileStamp yields one entry that is null before any file has been read.
            List<OBVAVANStamp> ListAdd = new List<OBVAVANStamp>();
            if (sealType == DataDefine.LocalListStamp)
            {
                ListAdd.AddRange(_LocalStampList.ToArray());
            }
            else if (sealType == DataDefine.CloudListStamp)
            {
                ListAdd.AddRange(_CloudStampList.ToArray());
            }
            else if (sealType == DataDefine.FileStamp)
            {
                ListAdd.Add(_fileStamp);
            }
            return ListAdd;
        }

        //获取本地印章
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<OBVAVANStamp> GetLocalStamp(X509Certificate2 cert, String fileName)
        {
            // Decodes the seal files stored on the key, filtered by name, into _LocalStampList and
            // returns a copy of that list.
            List<OBVAVANStamp> resList = new List<OBVAVANStamp>();
            try
            {
                List<String> ListFileName = new List<string>();
                List<String> ListSealData = new List<string>();
                // The final true asks for file contents too. An empty file list throws here,
                // before the cache is cleared, so in that case the earlier stamps stay and the
                // catch returns an empty list.
                GetFileSealInfo(cert, ref ListFileName, ref ListSealData, true);
                OBVAVANStampDecoder decoder = new OBVAVANStampDecoder();
                _LocalStampList.Clear();
                for (var i = 0; i < ListFileName.Count; i++)
                {
                    // With DataDefine.AllStamp every file is decoded; otherwise only entries whose
                    // name equals fileName are, e.g. files "a" and "b" with fileName "b" decode
                    // one.
                    if (fileName != DataDefine.AllStamp && ListFileName[i] != fileName)
                        continue;
                    byte[] data = Convert.FromBase64String(ListSealData[i]);
                    OBVAVANStamp stamp = decoder.ReadAsn1Seal(data);
                    if (stamp != null)
                    {
                        // Each decoded stamp records UkeyFileStamp as its source and the key file
                        // it came from; entries the decoder returns null for are skipped.
                        stamp.Source = DataDefine.UkeyFileStamp;
                        stamp.UkeyFileName = ListFileName[i];
                        _LocalStampList.Add(stamp);
                    }
                }
                if (_LocalStampList != null && _LocalStampList.Count > 0)
                    resList.AddRange(_LocalStampList.ToArray());
                return resList;
            }
            catch (Exception ex)
            {
                // Any failure, including a key with no files, is logged and an empty list is
                // returned instead of thrown.
                SystemLogger.Log("GetLocalStamp ex", ex);
            }
            return resList;
        }

        /// <summary>
        /// Reads one data slot of the key for the certificate's container. A muType of 0 means
        /// search the slots, and the slot found is written back through ReadDataFromKey's ref and
        /// then into each stamp. Errors are logged and rethrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<OBVAVANStamp> GetLocalStamp(X509Certificate2 cert, int muType)
        {
            List<OBVAVANStamp> resList = new List<OBVAVANStamp>();
            try
            {
                String container = CertificateUtil.GetContianerByCert(cert);
                // Example: with muType 0, if slot 34 is empty and slot 80 holds data, muType
                // becomes 80 and every stamp gets MuType 80; if no slot has data, muType stays 0
                // and the list comes back empty.
                byte[] data = ReadDataFromKey(container, ref muType);
                // An empty slot, an unknown container or another certificate reads no data, which
                // leaves the list as it is: earlier stamps are dropped first.
                _LocalStampList.Clear();
                ReadOBVAVANStamp(data);
                if (_LocalStampList != null && _LocalStampList.Count > 0)
                {
                    resList.AddRange(_LocalStampList.ToArray());
                    foreach (OBVAVANStamp stamp in _LocalStampList)
                    {
                        stamp.MuType = muType;
                        stamp.Source = DataDefine.LocalStamp;
                    }
                }
                foreach (OBVAVANStamp stamp in _LocalStampList)
                {
                    // Stamps whose VersionType is neither "2.0" nor "3.0" take their dates from
                    // the certificate: StartTime and MakeSealTime become NotBefore, and EndTime
                    // becomes NotAfter.
                    if (stamp.VersionType != "2.0" && stamp.VersionType != "3.0")
                    {
                        stamp.StartTime = cert.NotBefore;
                        stamp.EndTime = cert.NotAfter;
                        stamp.MakeSealTime = cert.NotBefore;
                    }
                }

                return resList;
            }
            catch (LocalException le)
            {
                throw le;
            }
            catch (Exception ex)
            {
                SystemLogger.Log("GetLocalStamp ex", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the bytes of one key slot, or null if none is found or a read fails; failures
        /// are logged, not thrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte[] ReadDataFromKey(String container, ref int muType)
        {
            byte[] data = null;
            try
            {
                // The two lists are parallel: keyList[i] names a slot and keyLenList[i] is the
                // length passed when reading it, so they must keep the same order and count. The
                // search runs in list order.
                List<int> keyList = new List<int>() { 34, 80, 99, 36, 39, 3 };
                List<int> keyLenList = new List<int>() { 16 * 1024, 50 * 1024, 50 * 1024, 20 * 1024, 18438, 18438 };
                if (muType == 0)
                {
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        int curKey = keyList[i];
                        int curlen = keyLenList[i];
                        String base64 = SafUtil.GetUkeySpaceSeal(container, curKey, curlen);
                        // The first slot with non-empty data wins, and later slots are not read.
                        if (!String.IsNullOrEmpty(base64))
                        {
                            data = Convert.FromBase64String(base64);
                            muType = curKey;
                            break;
                        }
                    }
                }
                else
                {
                    // A muType not in keyList gives index -1, the length lookup throws, and the
                    // catch logs it and returns null.
                    int index = keyList.IndexOf(muType);
                    int curlen = keyLenList[index];
                    String base64 = SafUtil.GetUkeySpaceSeal(container, muType, curlen);
                    if (!String.IsNullOrEmpty(base64))
                    {
                        data = Convert.FromBase64String(base64);
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Log("ReadDataFromKey", ex);
            }
            return data;
        }

        //获取key盒的文件印章
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetFileSealInfo(X509Certificate2 cert, ref List<string> ListFileName, ref List<string> ListSealData, 
            bool bGetFileData)
        {
            try
            {
                // ListFileName is replaced by the key's list, while ListSealData is only appended
                // to, so callers pass an empty list to keep the two aligned by index.
                String container = CertificateUtil.GetContianerByCert(cert);
                ListFileName = GetFileNameListFromKey(container);
                if (ListFileName == null || ListFileName.Count == 0)
                    throw new LocalException(-1,"ListFileName == null || ListFileName.Count == 0");

                // With bGetFileData false only the names are filled, and ListSealData is left
                // untouched.
                if (!bGetFileData)
                    return;
                foreach (String fileName in ListFileName)
                {
                    byte[] data = GetFileDataFromKey(container, fileName);
                    // Files that cannot be read add an empty entry, so ListSealData stays in step
                    // with ListFileName.
                    if (data != null)
                    {
                        // Contents are kept as text when that text is already Base64; otherwise
                        // the raw bytes are encoded, so every non-empty entry can go to
                        // Convert.FromBase64String.
                        String writeData = System.Text.Encoding.UTF8.GetString(data);
                        bool isBase64 = HelperUtil.IsBase64String(writeData);
                        String writeBase64 = isBase64 ? writeData : Convert.ToBase64String(data);
                        ListSealData.Add(writeBase64);
                    }
                    else
                        ListSealData.Add("");
                }
            }
            catch (LocalException le)
            {
                throw le;
            }
            catch (Exception ex)
            {
                // Non-LocalException failures are logged and rethrown.
                SystemLogger.Log("GetFileSealInfo", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Any failure from SafUtil becomes null, which GetFileSealInfo treats the same as a key
        /// with no files.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<String> GetFileNameListFromKey(String container)
        {
            try
            {
                return SafUtil.GetUkeyFileName(container);
            }
            catch (Exception ex)
            {
                SystemLogger.Log("GetFileNameListFromKey", ex);
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static byte[] GetFileDataFromKey(String container, String fileName)
        {
            try
            {
                // A size of zero or less raises a LocalException that the catch below turns into
                // null, like any other read failure.
                int dataLen = SafUtil.GetUkeyFileSize(container, fileName);
                if (dataLen <= 0)
                    throw new LocalException(-2001,"GetUkeyFileSealFile file size ");

                // The size read above is passed as the length to read; an empty reply also gives
                // null.
                String writeBase64 = SafUtil.GetUkeyFileSeal(container, fileName, dataLen);
                if (String.IsNullOrEmpty(writeBase64))
                    return null;

                return Convert.FromBase64String(writeBase64);
            }
            catch (Exception ex)
            {
                SystemLogger.Log("GetFileDataFromKey", ex);
                return null;
            }
        }

        /// <summary>
        /// Tries three decoders in fixed order on the same bytes and leaves _LocalStampList set to
        /// the first non-empty result. If none finds a stamp, it throws LocalException -1003 with
        /// the list left empty; any other exception is logged and turned into -1004.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ReadOBVAVANStamp(byte[] data)
        {
            // When data is null nothing changes, so _LocalStampList keeps whatever it held before
            // this call (GetLocalStamp empties it first).
            if (data != null)
            {
                try
                {
                    OBVAVANStampDecoder decoder = new OBVAVANStampDecoder();
                    decoder.Read(data);
                    if (_LocalStampList != null)
                        _LocalStampList.Clear();
                    // The decoder's own list is assigned, not a copy.
                    _LocalStampList = decoder.GetStampList();
                    if (_LocalStampList.Count > 0)
                    {
                        SystemLogger.Log("OBVAVANStampDecoder Seal Success");
                        return;
                    }

                    // Reached only when the first decoder found nothing.
                    XSStampDecoder xsDecoder = new XSStampDecoder();
                    xsDecoder.Read(data);
                    if (_LocalStampList != null)
                        _LocalStampList.Clear();
                    _LocalStampList = xsDecoder.GetStampList();
                    if (_LocalStampList.Count > 0)
                    {
                        SystemLogger.Log("XSStampDecoder Seal Success");
                        return;
                    }

                    if (_LocalStampList != null)
                        _LocalStampList.Clear();
                    WeltaNoStampDecoder ggDecoder = new WeltaNoStampDecoder();
                    ggDecoder.Read(data);
                    _LocalStampList = ggDecoder.GetStampList();
                    if (_LocalStampList.Count > 0)
                    {
                        SystemLogger.Log("ggDecoder Seal Success");
                        return;
                    }

                    // Reached only with an empty list, so this always throws.
                    if (_LocalStampList.Count == 0)
                        throw new LocalException(-1003, "ReadOBVAVANStamp read seal failed");
                }
                catch (LocalException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    SystemLogger.Log("ReadOBVAVANStamp read seal failed:",ex);
                    throw new LocalException(-1004, "ReadOBVAVANStamp read seal failed");
                }
            }
        }

        //获取云端印章
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<OBVAVANStamp> GetCloudStamp(X509Certificate2 cert)
        {
            // A new list is created before anything can fail, so a failed call leaves an empty
            // cache.
            _CloudStampList = new List<OBVAVANStamp>();

            try
            {
                // The certificate's ID from CertificateUtil is the trust ID sent in both requests.
                String trustId = CertificateUtil.GetCertOnlyID(cert);

                TSAService.TSAService tsaService = new TSAService.TSAService();
                tsaService.Url = DataDefine.TsaPath;
                if (_CloudStampList != null)
                    _CloudStampList.Clear();

                // The token request must come first, since the seal request carries the token.
                String serviceToken = getTokenFromService(tsaService, cert, trustId, false);
                if (serviceToken.Equals(""))
                {
                    SystemLogger.Log("serviceToken == empty" + trustId);
                    throw new LocalException(6004,"serviceToken==empty");
                }

                // Service errors arrive here as LocalException codes 1000, 6001 or 6002 and pass
                // straight through.
                string[] seals = getSealFromService(tsaService, cert, serviceToken, trustId, false);

                //解析印章；
                OBVAVANStampDecoder decoder = new OBVAVANStampDecoder();
                for (int i = 0; i < seals.Length; i++)
                {
                    try
                    {
                        // Each entry is one Base64 seal from the split reply.
                        byte[] data = Convert.FromBase64String(seals[i]);
                        if (data == null)
                            break;

                        OBVAVANStamp newStamp = decoder.ReadAsn1Seal(data);
                        if (newStamp != null)
                        {
                            newStamp.Source = DataDefine.CloudStamp;
                            _CloudStampList.Add(newStamp);
                        }
                        else
                        {
                            // This throw and any decoding error land in the catch below, so one
                            // bad seal empties the whole list and the call fails with -1007.
                            throw new LocalException(1001, "newStamp == null");
                        }
                    }
                    catch (Exception e)
                    {
                        _CloudStampList.Clear();
                        SystemLogger.Log("ex",e);
                        throw new LocalException(-1007, "newStamp == null");
                    }
                }
            }
            catch (LocalException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                SystemLogger.Log("GetCloudStamp", ex);
                // Other failures become LocalException 6005 carrying the message.
                throw new LocalException(6005,"ex " + ex.Message);
            }
            return _CloudStampList;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String tokenResultFormat(String resultTokenXml)
        {
            // Unescapes the getToken reply into Map XML, e.g. &lt;entry
            // key="token"&gt;abc&lt;/entry&gt; inside the wrapper becomes <entry
            // key="token">abc</entry>. Only these exact wrapper and declaration strings are
            // removed; a wrapper with other attributes or spacing stays.
            resultTokenXml = resultTokenXml.Replace("<string xmlns=\"http://tempuri.org/\">", "");
            resultTokenXml = resultTokenXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
            resultTokenXml = resultTokenXml.Replace("</string>", "");
            // Once every &lt; has become <, the two entry patterns below no longer match. The
            // final &gt; replacement then finishes those tags.
            resultTokenXml = resultTokenXml.Replace("&lt;", "<");
            resultTokenXml = resultTokenXml.Replace("&lt;entry key=\"token\"&gt;", "<entry key=\"token\">");
            resultTokenXml = resultTokenXml.Replace("&lt;/entry&gt;", "</entry>");
            resultTokenXml = resultTokenXml.Replace("&lt;entry key=\"error_msg\"&gt;", "<entry key=\"error_msg\">");
            resultTokenXml = resultTokenXml.Replace("&gt;", ">");

            return resultTokenXml;
        }

        //链接服务器返回的seal信息进行判断并格式化
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String sealResultFormat(String resultSealXml)
        {
            // Unlike the token format, a bare <string> opening tag is stripped too, and after
            // unescaping, the seal_data tags are rewritten by multSealResultFormat.
            resultSealXml = resultSealXml.Replace("<string xmlns=\"http://tempuri.org/\">", "");
            resultSealXml = resultSealXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
            resultSealXml = resultSealXml.Replace("</string>", "");
            resultSealXml = resultSealXml.Replace("<string>", "");
            resultSealXml = resultSealXml.Replace("&lt;", "<");
            // "/&gt;" is handled before the plain "&gt;" so self-closing tags become "/>".
            resultSealXml = resultSealXml.Replace("/&gt;", "/>");
            resultSealXml = resultSealXml.Replace("&gt;", ">");
            resultSealXml = multSealResultFormat(resultSealXml);

            return resultSealXml;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string multSealResultFormat(string xml)
        {
            // Only the first seal_data tag's attribute text is taken. After &quot; is turned into
            // %%, that text is written into every seal_data tag in the document.
            string pattern = "<seal_data(.*?)>";
            // The lazy group stops at the first '>', so it captures the tag's attribute text. With
            // no seal_data tag the match fails, replaceValue is "", Regex.Replace finds nothing,
            // and xml is returned unchanged.
            Match m = Regex.Match(xml, pattern);
            string replaceValue = m.Groups[1].Value;
            replaceValue = replaceValue.Replace("&quot;", "%%");
            // Example: <seal_data a=&quot;x&quot;> becomes <seal_data a=%%x%%>, and a second
            // seal_data tag gets that same text.
            string newXml = Regex.Replace(xml, "<seal_data(.*?)>", "<seal_data" + replaceValue + ">");
            return newXml;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string getTokenFromService(TSAService.TSAService _service, X509Certificate2 cert
            , string trustId, bool bPFX)
        {
            string ret = string.Empty;
            string value = string.Empty;
            string serviceType = "TSA";
            // Placeholders are filled by plain text replacement, so trustId is inserted as it
            // stands.
            string requestXml = "<tsa_service><servicetype>[servicetype]</servicetype><trustid>[trustid]</trustid></tsa_service>";
            requestXml = requestXml.Replace("[servicetype]", serviceType);
            requestXml = requestXml.Replace("[trustid]", trustId);
            try
            {
                string resultTokenXml = _service.getToken(requestXml);
                resultTokenXml = tokenResultFormat(resultTokenXml);
                
                // A reply without a "result" or "token" entry throws KeyNotFoundException, which
                // ends as LocalException 6003.
                Map map = ObjectXMLSerializer<Map>.LoadString(resultTokenXml);
                Dictionary<string, string> entryDic = map.Entry;

                value = entryDic["result"];
                // Only an empty result counts as failure and gives "", which GetCloudStamp turns
                // into 6004; any other value reads the token.
                if ("" == value)
                {
                    return ret;
                }
                ret = entryDic["token"];
            }
            catch (LocalException le)
            {
                throw le;
            }
            catch (WebException wex)
            {
                SystemLogger.Log("getTokenFromService", wex);
                throw new LocalException(6002,wex.Message);
            }
            catch (Exception e)
            {
                SystemLogger.Log("getTokenFromService", e);
                throw new LocalException(6003,"Please check that the UkeyAssistManager.SetDocPath parameter is set correctly");
            }


            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string[] getSealFromService(TSAService.TSAService _service, X509Certificate2 cert
        , string serviceToken, string trustId, bool bPFX)
        {
            string ret = string.Empty;

            // The document hash is sent empty, and the service type tag carries "TSA".
            string documentHash = "";
            string userName = "TSA";
            string requestXml = "<tsa_service><servicetype>[servicetype]</servicetype><servicetoken>[servicetoken]</servicetoken>"
                + "<trustid>[trustid]</trustid><documentHash>[documentHash]</documentHash></tsa_service>";
            requestXml = requestXml.Replace("[servicetype]", userName);
            requestXml = requestXml.Replace("[servicetoken]", serviceToken);
            requestXml = requestXml.Replace("[trustid]", trustId);
            requestXml = requestXml.Replace("[documentHash]", documentHash);
            try
            {

                string signature = "<xml_typed>false</xml_typed>";
                RSASigner signer = new RSASigner();
                // The filled request XML is signed by RSASigner, and that signature is sent with
                // it to sealOperator.
                signature = signer.SignData(requestXml);
                DateTime dtSOBefor = System.DateTime.Now;
                string resultSealXml = _service.sealOperator(userName, requestXml, signature);
                DateTime dtSOAfter = System.DateTime.Now;

                resultSealXml = sealResultFormat(resultSealXml);
                Map map = ObjectXMLSerializer<Map>.LoadString(resultSealXml);
                Dictionary<string, string> entryDic = map.Entry;
                ret = entryDic["result"];
                // Only result "1" is success; any other value throws LocalException 1000 with the
                // reply's error text.
                if (ret != "1")
                {
                    String err = entryDic["error"];
                    SystemLogger.Log("GetSealFromService return:" + ret);
                    throw new LocalException(1000, err);
                }
                else
                {
                    string sealValue = entryDic["seal_data"];
                    // The char array holds '%' twice, so the split is on each single '%' with
                    // empty pieces dropped: "A%%B" gives ["A","B"]. Base64 text has no '%', so no
                    // seal is cut apart.
                    return sealValue.Split(new char[] { '%', '%' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (LocalException le)
            {
                throw le;
            }
            catch (WebException wex)
            {
                SystemLogger.Log("getSealFromService ex", wex);
                throw new LocalException(6002,wex.Message);
            }
            catch (Exception e)
            {
                SystemLogger.Log("getSealFromService ex", e);
                // Other failures, such as a missing reply entry, become LocalException 6001.
                throw new LocalException(6001,"解析印章数据的XML失败.请检查UkeyAssistManager.SetDocPath参数设置是否正确");
            }
        }

        /// <summary>
        /// 1.0 从文件中读取印章
        /// </summary>
        /// <param name="filePath">路径文件名</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static OBVAVANStamp GetStampFromFile(String filePath)
        {
            OBVAVANStamp stamp = null;
            try
            {
                // A missing file gives null without touching the caches.
                if (!System.IO.File.Exists(filePath))
                    return null;

                byte[] data = System.IO.File.ReadAllBytes(filePath);
                // If no decoder recognizes the data, the exception is swallowed below and null is
                // returned, but _LocalStampList has already been replaced by an empty list.
                ReadOBVAVANStamp(data);
                // ReadOBVAVANStamp replaced _LocalStampList, so reading a file also replaces the
                // stamps shown for the key.
                if (_LocalStampList.Count > 0)
                {
                    // Only the first decoded stamp is kept, with MuType set to 0.
                    stamp = _LocalStampList[0];
                    stamp.MuType = 0;
                    _fileStamp = stamp;
                }
            }
            catch
            {

            }
            return stamp;
        }

        /// <summary>
        /// 1.0 导出数据到文件中
        /// </summary>
        /// <param name="seal">需要导出的印章</param>
        /// <param name="saveFile">路径文件名</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean ExportData(OBVAVANStamp seal, String saveFile)
        {
            // Writes the stamp's RawData over any existing file; a null seal or any write error,
            // including null RawData, gives false.
            bool ret = false;
            try
            {
                if (seal == null)
                    return false;
                System.IO.File.WriteAllBytes(saveFile, seal.RawData);
                ret = true;
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 1.0 导出图片到文件中
        /// </summary>
        /// <param name="seal">需要导出的印章</param>
        /// <param name="saveFile">路径文件名</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Boolean ExportImage(OBVAVANStamp seal, String saveFile)
        {
            // Works like ExportData but writes ImageBinary, so the file holds the image bytes the
            // stamp carries.
            bool ret = false;
            try
            {
                if (seal == null)
                    return false;

                System.IO.File.WriteAllBytes(saveFile, seal.ImageBinary);
                ret = true;
            }
            catch
            {
                ret = false;
            }

            return ret;
        }
    }

}
