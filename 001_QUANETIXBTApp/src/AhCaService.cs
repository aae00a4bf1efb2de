/*
 * Authenticates the bidder and seals a bid folder into one encrypted archive. The Init overloads
 * and InitAhCa open the certificate device with a password, cache its certificate in the static
 * certPem and validate it with Check. The getters and EncryptString then all read that shared
 * certPem, so one of the Init paths must succeed before they are called. EncryptFiles makes a
 * random AES key and has the chosen authentication method wrap it. It compresses and splits the
 * folder through GetDicFiles, encrypts each piece, and proves the pieces restore the archive
 * through DncryptBidFile. It then writes key.key and TbFile.xml and packs everything into tfile
 * with 7z.
 */
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// 安徽CA数字证书（合肥CA）加密工具类
    /// </summary>
    public class AhCaService
    {
        /// <summary>
        /// 数字证书
        /// </summary>
        public static string certPem { get; set; }
        /// <summary>
        /// The helper path is only used to build errMsg, which tells the user where to install the
        /// helper when initialisation throws.
        /// </summary>
        static readonly string aipPath = Path.Combine(Common.Const.AppDir, "plugins", "安徽CA数字证书助手.exe");
        static readonly string errMsg = $"安徽CA数字证书助手加载失败！\n请安装：\n{aipPath}";

        /// <summary>
        /// Ca初始化 返回状态 和 登录口令
        /// </summary>
        /// <param name="form"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public static Tuple<bool, string> Init(Form form, int entry = 0)
        {
            // The using declaration disposes the dialog on every return path, including the catch.
            using var jmfForm = new PasswordFrm4Jmf();
            try
            {
                // The certificate is cleared before the dialog, so a cancelled or failed login
                // leaves no certificate from an earlier call for Check or the getters to read.
                certPem = "";
                jmfForm.ShowDialog();// CA鉴权
                if (jmfForm.IsOK)
                {
                    WaitHelper.Show("Ca锁校验中，请稍候...");
                    string password = jmfForm.password;
                    // EccSignInit opens the device with the typed password. A false result is
                    // reported through GetLastErrorText, which reads the device's last error.
                    var flag = Common.AhcaPkiSignUtils.EccSignInit(password);
                    if (flag)
                    {
                        // certPem must be set before Check runs, because Check and every getter
                        // read their fields from this cached certificate text.
                        certPem = Common.AhcaPkiSignUtils.GetCertPem(0);
                        WaitHelper.Close();
                        var b = Check(entry);
                        // The password is returned with the result so that EncryptFiles can
                        // decrypt with the device key and compare the wrapped AES key against the
                        // original.
                        return Tuple.Create(b, password);
                    }
                    if (!flag)
                    {
                        var errorText = GetLastErrorText();
                        WaitHelper.Close();
                        UIMessageTip.ShowError(errorText);
                        Common.LogManager.Instance.Error($"初始化失败,错误原因：" + errorText);
                        return Tuple.Create(false, "");
                    }
                }
                // This is reached when the password dialog is closed without IsOK, so the caller
                // gets false and an empty password.
                return Tuple.Create(false, "");
            }
            catch (Exception ex)
            {
                // Any exception here is logged, including one thrown while Check parses the
                // validity date or a failure to load the helper. The user sees the install path,
                // and the method returns false with an empty password.
                Common.LogManager.Instance.Error($@"CA初始化异常,ex：{ex}");
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(form, errMsg);
                return Tuple.Create(false, "");
            }
            finally
            {

            }
        }

        /// <summary>
        /// 读卡器初始化 
        /// </summary>
        /// <param name="authTpye">授权方式</param>
        /// <param name="form"></param>
        /// <param name="entry"></param>
        /// <param name="isHfzx">是否是中心模式</param>
        /// <returns></returns>
        public static bool Init(out AuthTpyeEnum authTpye, Form form, int entry = 0,bool isHfzx=false)
        {
            // flag stays false when the dialog is cancelled or the chosen type is not one of the
            // listed cases.
            var flag = false;
            // isHfzx is only passed to the dialog here; this method does nothing else with it.
            using var authForm = new AuthFrm(isHfzx);
            authForm.ShowDialog(form);// CA鉴权
            if (authForm.IsOK)
            {
                // Only Ahca checks the device at this point. Axb, Zwb, Sasd and SasdMiniPro
                // succeed immediately, and EncryptFiles runs its own dialog for Axb, Zwb and Sasd
                // when encrypting.
                switch (authForm.AuthTpye)
                {
                    case AuthTpyeEnum.Ahca: //CA
                        var password = authForm.Password;
                        // The auth dialog is passed as the owner form, so an error dialog from
                        // InitAhCa is parented to it.
                        flag = InitAhCa(authForm, password, entry);
                        break;
                    case AuthTpyeEnum.Axb: //安心办
                        flag = true;
                        break;
                    case AuthTpyeEnum.Zwb: //浙政钉
                        flag = true;
                        break;
                    case AuthTpyeEnum.Sasd: //宿州数字证书
                        flag = true;
                        break;
                    case AuthTpyeEnum.SasdMiniPro: //安数通
                        flag = true;
                        break;
                }
            }
            // The chosen type is published even when authentication failed or was cancelled.
            // EncryptFiles and its log lines read GlobalHelper.AuthTpye, not the out value.
            authTpye = authForm.AuthTpye;
            GlobalHelper.AuthTpye = authTpye;
            return flag;
        }

        /// <summary>
        /// 安徽ca初始化 
        /// </summary>
        /// <param name="form"></param>
        /// <param name="password"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public static bool InitAhCa(Form form, string password, int entry = 0)
        {
            // This follows the same device steps as the first Init overload but takes the password
            // from the caller instead of showing a password dialog.
            try
            {
                WaitHelper.Show("Ca锁校验中，请稍候...");
                // The certificate is cleared before EccSignInit, so a failed init leaves certPem
                // empty rather than stale.
                certPem = "";
                var flag = Common.AhcaPkiSignUtils.EccSignInit(password);
                if (flag)
                {
                    certPem = Common.AhcaPkiSignUtils.GetCertPem(0);
                    WaitHelper.Close();
                    return Check(entry);
                }
                // This branch ends with the device error text shown to the user and logged, and
                // the method returns false.
                if (!flag)
                {
                    var errorText = GetLastErrorText();
                    WaitHelper.Close();
                    UIMessageTip.ShowError(errorText);
                    Common.LogManager.Instance.Error($"初始化失败,错误原因：" + errorText);
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions from the device calls or from Check land here, and the form argument
                // is the owner of the install-path dialog.
                Common.LogManager.Instance.Error($@"CA初始化异常,ex：{ex}");
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(form, errMsg);
                return false;
            }
        }

        /// <summary>
        ///  对加密后的Tbwj 进行国密加密
        /// </summary>
        /// <param name="sourceFilePath">资料文件夹目录</param>
        /// <param name="authTpyeEnum">身份鉴定类型</param>
        /// <param name="path">投标文件目录</param>
        /// <param name="tfile">文件名称</param>
        /// <param name="signs">文件信息</param>
        /// <param name="abFlag">上传后是否下载文件</param>
        /// <returns>加密是否成功，投标文件路径集合</returns>
        public static Tuple<bool, List<string>> EncryptFiles(UIForm form, string sourceFilePath, AuthTpyeEnum authTpyeEnum, string path, string tfile, Signs signs, bool abFlag = false)
        {
            // delFiles holds the temporary files removed in finally, and zip holds the entries
            // packed into the final archive. The encrypted pieces and key.key go into both.
            ConcurrentBag<string> delFiles = new ConcurrentBag<string>();
            ConcurrentBag<string> zip = new ConcurrentBag<string>();
            try
            {
                // The bid section number is used only for logging and for FileModel.BidSectionNo.
                var bdh = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");

                //获取本次加密AES KEY
                string password = Common.AesEncryptHepler.GetIv(15, "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ");

                #region 分段招标缓存密钥
                // In multi-stage centre mode, when ZB_PRJ_JDSL equals "3", the AES key is stored
                // in pass.txt under sourceFilePath. A later run then reuses the stored key instead
                // of the fresh random one.
                if (GlobalHelper.IsMultiStageBid && GlobalHelper.IsHfzx)
                {

                    // Each null-conditional step yields null when a level is missing, and null
                    // never equals "3", so the fresh random key is kept.
                    string jdsl = GlobalHelper.StageInfo?.Summarys?.SummaryTitleList.Find(m => m.Token == "zb")
                             ?.SummaryItemList?.FirstOrDefault()?.SummaryItemList.Find(m => m.Token == "ZB_PRJ_JDSL")
                             ?.Value;
                    if (jdsl == "3")
                    {
                        //缓存一下文件
                        var storePass = Path.Combine(sourceFilePath, "pass.txt");
                        if (File.Exists(storePass))
                        {
                            var savePassword = FileHelper.Read(storePass);
                            // A blank pass.txt is overwritten with the fresh key. A non-blank one
                            // replaces the fresh key with the stored value.
                            if (string.IsNullOrWhiteSpace(savePassword)) //为空 重新生成
                            {
                                FileHelper.Write(storePass, password);
                            }
                            else // 直接存储的值
                            {
                                password = savePassword;
                            }
                        }
                        else // 无文件 生成文件
                        {
                            FileHelper.Write(storePass, password);
                        }

                    }
                }

                #endregion

                // Any wait indicator is closed here so the authentication dialogs below are not
                // hidden behind it.
                WaitHelper.Close();
                var encrytStr = string.Empty;
                var signCert = string.Empty;
                var jmfEncryptStr = string.Empty;
                var serviceIdentifier = string.Empty;
                var certificateO = string.Empty;
                var certificateName = string.Empty;
                // Every case must leave encrytStr holding the AES key wrapped by that method, plus
                // the identifier, org code and name. Only Zwb and Sasd also fill signCert. Any
                // other type throws, the outer catch rethrows it, and the key is never wrapped.
                switch (authTpyeEnum)
                {
                    //CA鉴权
                    case AuthTpyeEnum.Ahca:
                        // This call prompts for the PIN again and reloads certPem. Its default
                        // entry of 0 also makes Check compare the certificate name with
                        // TB_PRJ_TBR.
                        var result = Init(form);
                        if (result.Item1 == false)
                        {
                            return Tuple.Create<bool, List<string>>(false, new List<string>());
                        }
                        WaitHelper.Show("正在压缩和加密中，请稍候...");
                        // The key is SM2-encrypted with the cached certificate and then decrypted
                        // with the device key using the returned PIN. The round trip must give
                        // back the original key, or no bid is produced. EncryptString returns an
                        // empty string when it fails.
                        encrytStr = EncryptString(password); //加密密码
                        if (encrytStr.IsNull() || !password.Equals(DncryptString(encrytStr, result.Item2)))
                        {
                            WaitHelper.Close();
                            throw new Exception("CA密钥校验失败！");
                        }
                        // These three values come from the certPem that Init just loaded.
                        serviceIdentifier = GetServiceIdentifier(); //获取唯一标识
                        certificateO = GetCertificateO(); //获取单位代码
                        certificateName = GetCertificateName(); //获取单位名称
                        break;
                    //安心办鉴权   
                    case AuthTpyeEnum.Axb:
                        // Axb takes the key as a one-element list and returns its wrapped form as
                        // the first element of EncryptStr. The identity fields come from
                        // GlobalHelper.QueryLoginTaskData.
                        var axbForm = new MobileFrm4Jmf(MobileType.Axb);
                        axbForm.ToEncryptStr = new List<string> { password };
                        axbForm.ShowDialog(form);
                        if (!axbForm.IsOK)
                        {
                            return Tuple.Create<bool, List<string>>(false, new List<string>());
                        }
                        encrytStr = axbForm.EncryptStr.FirstOrDefault();
                        certificateO = GlobalHelper.QueryLoginTaskData.orgCertNo;
                        certificateName = GlobalHelper.QueryLoginTaskData.orgName;
                        serviceIdentifier = GlobalHelper.QueryLoginTaskData.ouid;
                        WaitHelper.Show("正在压缩和加密中，请稍候...");

                        break;
                    //浙政鉴权  
                    case AuthTpyeEnum.Zwb:
                        // Zwb wraps the key through SrcData4Axb and returns both the ciphertext
                        // and an encryption certificate, which is kept in signCert for FileModel.
                        var zwbForm = new MobileFrm4Jmf(MobileType.Zwb);
                        zwbForm.SrcData4Axb = password;
                        zwbForm.ShowDialog(form);
                        if (!zwbForm.IsOK)
                        {
                            return Tuple.Create<bool, List<string>>(false, new List<string>());
                        }
                        encrytStr = zwbForm.EncData4Axb;
                        signCert = zwbForm.EncCert4Axb;
                        serviceIdentifier = GlobalHelper.QueryLoginData4Axb.ouid;
                        certificateO = GlobalHelper.QueryLoginData4Axb.szhyh;
                        certificateName = GlobalHelper.QueryLoginData4Axb.entName;
                        WaitHelper.Show("正在压缩和加密中，请稍候...");

                        break;
                    //宿州数字证书鉴权
                    case AuthTpyeEnum.Sasd:
                        // Sasd is handled like Zwb, with its own ciphertext and certificate
                        // properties and with identity fields from QueryLoginTaskData4ASasd.
                        var sasdForm = new MobileFrm4Jmf(MobileType.Sasd);
                        sasdForm.EncryptStr4Sasd = password;
                        sasdForm.ShowDialog(form);
                        if (!sasdForm.IsOK)
                        {
                            return Tuple.Create<bool, List<string>>(false, new List<string>());
                        }
                        encrytStr = sasdForm.Ciphertext4Sasd;
                        signCert = sasdForm.EncCert4Sasd;
                        serviceIdentifier = GlobalHelper.QueryLoginTaskData4ASasd.accountId;
                        certificateO = GlobalHelper.QueryLoginTaskData4ASasd.companyCode;
                        certificateName = GlobalHelper.QueryLoginTaskData4ASasd.companyName;
                        WaitHelper.Show("正在压缩和加密中，请稍候...");

                        break;
                    default:
                        throw new Exception("加密失败！");
                }
                #region 加密国密密钥
                //获取 国密方式加密请求的AES解密密钥 进行解密 与 本地该解密密钥的值对比  如果一样 生成本地 解密时使用的 密钥 防止 中间人攻击
                //国密解密秘钥：采用AES算法（CBC模式，PKCS5Padding填充方式）；秘钥由招标文件中给出。

                if (GlobalHelper.IsJmf)
                {
                    // The AES call uses GlobalHelper.Jmf and serviceIdentifier. Its output must
                    // decrypt back to the same key, and the ciphertext is later stored in
                    // FileModel.JmfDecrypt.
                    var ocaJmf = GlobalHelper.Jmf;
                    jmfEncryptStr = Common.AESHelper.AESEncrypt(password, ocaJmf, serviceIdentifier);
                    if (string.IsNullOrWhiteSpace(jmfEncryptStr) || !password.Equals(Common.AESHelper.AESDecrypt(jmfEncryptStr, ocaJmf, serviceIdentifier)))
                    {
                        WaitHelper.Close();
                        throw new Exception("解密符校验失败！");
                    }
                    Common.LogManager.Instance.Info(bdh, "解密符", jmfEncryptStr);
                }

                #endregion
                // The success line records the auth type, section, company name and public IP. The
                // Info line that follows records the wrapped key text.
                Common.LogManager.Instance.Warn("加密成功", Common.EnumUtil.GetDescription(GlobalHelper.AuthTpye, true), bdh, certificateName, Common.OsHelper.GetInternetIp());
                Common.LogManager.Instance.Info("加密成功", Common.EnumUtil.GetDescription(GlobalHelper.AuthTpye, true), bdh, certificateName, encrytStr);
                //投标文件根据size 分包
                Stopwatch stopwatch = new Stopwatch();

                stopwatch.Start(); //  开始监视代码运行时间
                // The base name of tfile names the intermediate archive that GetDicFiles creates
                // inside path.
                var fileName = Path.GetFileNameWithoutExtension(tfile);

                // GetDicFiles returns null when path holds fewer than three files, and the check
                // below turns that into an exception.
                var files = GetDicFiles(path, fileName);
                stopwatch.Stop(); //  停止监视
                Common.LogManager.Instance.Info("EncryptFiles压缩分片时间：", stopwatch.ElapsedMilliseconds.ToString());
                stopwatch.Restart();
                try
                {
                    if (files == null || files.Count == 0)
                    {
                        Common.LogManager.Instance.Error("EncryptFiles加密失败：待加密文件缺失！");
                        throw new Exception("待加密文件缺失，请重新生成！");
                    }
                    //分包数据依次加密输出   输出后缀JMTBWJ
                    files.ForEach(item =>
                    {
                        // Each piece X.zip gets an encrypted sibling X.JMTBWJ, for example
                        // path\0.zip becomes path\0.JMTBWJ. The AES key is the password with "0"
                        // appended, and DncryptBidFile uses the same suffix.
                        string dirFileNamePath = Path.Combine(Path.GetDirectoryName(item), $@"{Path.GetFileNameWithoutExtension(item)}.JMTBWJ");
                        using (var fileStream = new FileStream(item, FileMode.Open, FileAccess.Read))
                        {
                            using (var fileStreamSave = new FileStream(dirFileNamePath, FileMode.Create,
                                           FileAccess.ReadWrite))
                            {
                                // The whole piece is held in memory; GetDicFiles splits archives
                                // over 150 MB into pieces of that size.
                                byte[] tmpByte = new byte[fileStream.Length];
                                //读取文件流到数组
                                fileStream.Read(tmpByte, 0, (int)(fileStream.Length));
                                //将数组内的二进制数据进行加密操作
                                var encryptedBytes = Common.AesEncryptHepler.AESEncrypt(tmpByte, password + "0");
                                //保存加密后的文件
                                fileStreamSave.Write(encryptedBytes, 0, encryptedBytes.Length);
                                zip.Add(dirFileNamePath);
                                delFiles.Add(dirFileNamePath);
                                fileStreamSave.Dispose();
                            }
                            fileStream.Dispose();
                        }
                    });

                    // Every plain piece must have produced exactly one encrypted file before the
                    // round-trip check.
                    if (files.Count != zip.Count)
                    {
                        Common.LogManager.Instance.Error("EncryptFiles加密失败：压缩文件数量与加密数量不匹配！");
                        throw new Exception("分片加密文件缺失！");
                    }


                }
                catch (Exception ex)
                {
                    Common.LogManager.Instance.Error($"压缩文件加密异常:{ex}");
                    // The inner error is logged in full and rethrown with a prefixed message; the
                    // outer catch wraps it once more.
                    throw new Exception($"加密异常:{ex.Message}");

                }
                // The encrypted pieces are decrypted, merged and unpacked again. A failure throws
                // before key.key or TbFile.xml are written, so no archive is produced with
                // unrecoverable pieces.
                DncryptBidFile(password, zip.ToList());
                stopwatch.Stop(); //  停止监视
                Common.LogManager.Instance.Info("EncryptFiles加密时间：", stopwatch.ElapsedMilliseconds.ToString());
                stopwatch.Restart();
                // key.key holds the wrapped AES key text that the authentication step produced,
                // not the raw key.
                var keyfile = Path.Combine(path, "key.key");
                FileHelper.Write(keyfile, encrytStr);
                zip.Add(keyfile);
                delFiles.Add(keyfile);

                var uuid = Guid.NewGuid().ToString();

                // files.Count records how many pieces the archive was split into, and uuid is a
                // fresh GUID for each call.
                FileModel fileModel = new FileModel(tfile, encrytStr, signCert, files.Count, "", serviceIdentifier, uuid);
                fileModel.authType = Common.EnumUtil.GetDescription(GlobalHelper.AuthTpye, true);
                fileModel.BidSectionNo = bdh;
                fileModel.OrgCode = certificateO;
                fileModel.OrgName = certificateName;
                fileModel.ZbFileVersion = GlobalHelper.ZbFileVersion;
                fileModel.CostDogNum = GlobalHelper.CostDogNum;
                fileModel.BidFileCreateCode = GlobalHelper.BidFileCreateCode;
                fileModel.InternetIp = Common.OsHelper.GetInternetIp();
                fileModel.LocalTp = Common.OsHelper.GetLocalTp();
                fileModel.FileAuthor = GetPDFAuthor(Path.Combine(sourceFilePath, GlobalHelper.TbFileName));
                // IsJmf and JmfDecrypt are set only when the jmf step ran; otherwise they keep
                // FileModel's defaults.
                if (GlobalHelper.IsJmf)
                {
                    fileModel.IsJmf = GlobalHelper.IsJmf ? 1 : 0;
                    fileModel.JmfDecrypt = jmfEncryptStr;
                }
                // Every public property of fileModel is copied into signs.SignList by name. An
                // entry with the same Token gets the new value, and a missing one is appended,
                // each value converted with ToStr.
                foreach (var p in fileModel.GetType().GetProperties())
                {
                    var field = signs.SignList.Find(s => s.Token == p.Name);
                    if (field == null)
                    {
                        signs.SignList.Add(new Sign() { Token = p.Name, Value = p.GetValue(fileModel).ToStr() });
                    }
                    else
                    {
                        field.Value = p.GetValue(fileModel).ToStr();
                    }
                }
                var TbFilePath = Path.Combine(path, "TbFile.xml");
                // signs is written to TbFile.xml in path, and a false result aborts before
                // packing.
                if (!Common.XmlHelper.SerializerFile(signs, TbFilePath))
                {
                    Common.LogManager.Instance.Error("xml校验失败", TbFilePath, signs?.ToString());
                    throw new Exception("加密校验失败！");
                }
                stopwatch.Stop(); //  停止监视
                Common.LogManager.Instance.Info("保存文件信息时间：", stopwatch.ElapsedMilliseconds.ToString());
                stopwatch.Restart();
                // TbFile.xml is packed and returned to the caller but is not added to delFiles, so
                // finally leaves it on disk.
                zip.Add(TbFilePath);
                files.Add(TbFilePath);
                //压缩文件夹 视频
                if (zip == null || zip.Count < 3)
                {
                    Common.LogManager.Instance.Error("文件压缩失败：待压缩文件缺失");
                    throw new Exception("待压缩文件缺失，请重新生成！");
                }
                // The final archive overwrites nothing but the path given in tfile; the plain
                // pieces themselves are not packed.
                if (!Common.SevZipHelper.Zip7zFiles(zip.ToList(), tfile))
                {
                    throw new Exception("文件压缩失败！");
                }
                stopwatch.Stop(); //  停止监视
                Common.LogManager.Instance.Info("生成已加密投标文件时间：", stopwatch.ElapsedMilliseconds.ToString());
                // The returned list holds the plain piece paths plus TbFile.xml, not the encrypted
                // files.
                return new Tuple<bool, List<string>>(true, files);
            }
            catch (Exception ex)
            {
                // Every failure is logged with full detail and rethrown as a new exception that
                // carries only the message.
                Common.LogManager.Instance.Error("加密异常:" + ex.ToString());
                throw new Exception(ex.Message);
            }
            finally
            {
                // The encrypted pieces and key.key are removed whether packing succeeded or
                // failed, since they are already inside tfile or no longer needed.
                FileHelper.DeleteFiles(delFiles.ToList());
            }
        }

        /// <summary>
        /// 投标文件解密
        /// </summary>
        /// <param name="password">解密密码</param>
        /// <param name="yjmFiles">包含aes加密的文件名集合</param>
        /// <exception cref="Exception"></exception>
        public static void DncryptBidFile(string password, List<string> yjmFiles)
        {
            // A GUID-named folder keeps concurrent checks apart. It is deleted when the check
            // ends, passed or failed.
            string _dncryptTempDirectory = Path.Combine(Common.PathHelper.AppTemporaryDir, Guid.NewGuid() + "_DncryptTemp");
            try
            {
                // The temporary folder is created first; every decrypted piece and the merged
                // archive live inside it.
                FileHelper.CreateDir(_dncryptTempDirectory);
                // Only .JMTBWJ paths are decrypted, so other entries in the list are ignored.
                var aesfiles = yjmFiles.FindAll(s => s.EndsWith(".JMTBWJ")).ToList();
                // Pieces are decrypted in parallel, and each thread writes its own N.zip, so no
                // output file is shared. The numeric sort below restores the original order.
                Parallel.ForEach(aesfiles, item =>
                {
                    using (FileStream fileStream = new FileStream(item, FileMode.Open, FileAccess.Read))
                    {
                        byte[] tmpByte = new byte[fileStream.Length];
                        //读取文件流到数组
                        fileStream.Read(tmpByte, 0, (int)(fileStream.Length));
                        // The key must match the "0"-suffixed form used in EncryptFiles, and a
                        // null result aborts the whole parallel loop.
                        var dncrytbyt = Common.AesEncryptHepler.AESDecrypt(tmpByte, password + "0");
                        if (dncrytbyt == null)
                        {
                            throw new Exception("解密失败");
                        }
                        // A piece named N.JMTBWJ becomes N.zip in the temporary folder, so its
                        // number survives for the merge order.
                        string decryPath = _dncryptTempDirectory + "\\" + Path.GetFileNameWithoutExtension(item) + ".zip";
                        using (FileStream decryFileStream = new FileStream(decryPath, FileMode.Create,
                                       FileAccess.ReadWrite))
                        {
                            decryFileStream.Write(dncrytbyt, 0, dncrytbyt.Length);
                            decryFileStream.Close();
                            decryFileStream.Dispose();
                        }
                        fileStream.Close();
                        fileStream.Dispose();
                        tmpByte = null;
                        dncrytbyt = null;
                        GC.Collect();
                    }
                });
                // The merge appends the decrypted pieces, in the order of their numbers (0.zip,
                // 1.zip, ..., 10.zip), into one merge.zip. That file is the original archive that
                // GetDicFiles split.
                var zipfilelist = Directory.GetFiles(_dncryptTempDirectory, "*.zip").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)));
                //解决大文件分块加密后在合并会出现内存溢出问题 改住分块合并 每次传值传输不超过100做到，减少内存占用
                string merge = _dncryptTempDirectory + @"\merge.zip";
                // merge.zip is opened once and every piece is appended to it in numeric order.
                using (FileStream megerFileStream = new FileStream(merge, FileMode.Create,
                               FileAccess.ReadWrite))
                {
                    foreach (var item in zipfilelist)
                    {
                        using (FileStream fileStream = new FileStream(item, FileMode.Open, FileAccess.Read))
                        {
                            //同merger zip方法 不相加 避免重复 
                            long length = fileStream.Length;
                            // The buffer is 100 bytes. For example, a 250-byte piece is copied in
                            // reads of 100, 100 and 50 until length reaches 0.
                            byte[] buffer = new byte[100];
                            int byteLength = buffer.Length;  //缓冲区大小为100字节        
                            int position = 0;
                            int bytesReaded = 0;
                            while (length > 0)
                            {
                                fileStream.Position = position;
                                bytesReaded = 0;
                                if (length < byteLength)
                                    bytesReaded = fileStream.Read(buffer, 0, Convert.ToInt32(length));
                                else
                                    bytesReaded = fileStream.Read(buffer, 0, byteLength);
                                // A read that returns no bytes ends the copy of that piece, so the
                                // loop cannot spin on a short file.
                                if (bytesReaded == 0)
                                {
                                    break;
                                }
                                position += bytesReaded;
                                length -= bytesReaded;
                                megerFileStream.Write(buffer, 0, bytesReaded);
                                // DoEvents lets the UI process messages during a long copy on the
                                // calling thread.
                                Application.DoEvents();
                            }
                            buffer = null;
                            fileStream.Close();
                            fileStream.Dispose();
                            GC.Collect();


                        }

                    }
                    megerFileStream.Close();
                    megerFileStream.Dispose();
                }
                #region 解压zip
                // The merged archive must exist before unpacking.
                if (!File.Exists(merge))
                {
                    throw new Exception("解密文件异常");
                }
                var unzipPath = _dncryptTempDirectory + "\\unZip";
                // Unpacking succeeds only if the key and the piece order restore a valid archive.
                // The unpacked contents are not compared with the source.
                Directory.CreateDirectory(unzipPath);
                if (!Common.SevZipHelper.Un7Z(merge, unzipPath))
                {
                    throw new Exception("解密解压异常");
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Any failure closes the wait indicator, logs the detail, and is rethrown with a
                // fixed user message, which makes EncryptFiles abort.
                WaitHelper.Close();
                Common.LogManager.Instance.Error($"DncryptBidFile：{ex}");
                throw new Exception($@"加密失败，请联系客服电话400-000-0000");
            }
            finally
            {
                // The temporary folder is deleted after both success and failure.
                FileHelper.DeleteDir(_dncryptTempDirectory, true);
            }
        }

        /// <summary>
        /// 获取pdf 的pdf元数据
        /// </summary>
        /// <returns></returns>
        public static string GetPDFAuthor(string pdfPath)
        {
            // A blank path or a missing file yields an empty author without opening the PDF.
            if (string.IsNullOrWhiteSpace(pdfPath) || !File.Exists(pdfPath)) return string.Empty;
            try
            {
                // Spire.Pdf loads the document, and the author may be null when
                // DocumentInformation is null.
                using (var pdfDoc4Author = new Spire.Pdf.PdfDocument())
                {
                    pdfDoc4Author.LoadFromFile(pdfPath);
                    return pdfDoc4Author.DocumentInformation?.Author;
                }
            }
            catch (Exception ex)
            {
                // Load or read errors are logged and turned into an empty author.
                Common.LogManager.Instance.Error("GetPDFAuthor", pdfPath, ex.ToString());

                return string.Empty;
            }
        }


        /// <summary>
        /// 获取目录下所有的压缩文件 为1个  大于150M 分片压缩
        /// </summary>
        /// <returns></returns>
        public static List<string> GetDicFiles(string path, string fileName)
        {
            //返回压缩数组
            List<string> files = new List<string>();

            // A folder with fewer than three files returns null, which EncryptFiles reports as
            // missing files.
            var fileInfos = FileHelper.GetFiles(path);
            if (fileInfos == null || fileInfos.Count < 3)
            {
                Common.LogManager.Instance.Error("GetDicFiles加密失败：待加密文件缺失！");
                return null;
            }
            string zipPath = Path.Combine(path, $@"{fileName}.zip");
            // Every file in path is compressed into fileName.zip in the same folder; if
            // compression fails, an empty list is returned.
            if (Common.SevZipHelper.Zip7zFiles(fileInfos.Select(m => m.FullName).ToList(), zipPath))
            {
                IFileCut fileCut = new FileSplit(zipPath);
                // The limit is 150 × 1024 × 1024 = 157,286,400 bytes. Larger archives are cut into
                // pieces 0.zip, 1.zip and so on, and the whole archive is then deleted.
                if (fileCut.FileSize > 150 * 1024 * 1024)
                {
                    fileCut.PieceSize = 150 * 1024 * 1024;
                    for (int i = 0; i < fileCut.PieceCount; i++)
                    {
                        var outfile = Path.Combine(path, $@"{i}.zip");

                        FileHelper.BytesFile(fileCut.getPiece(i), outfile);
                        files.Add(outfile);
                    }
                    FileHelper.DeleteFile(zipPath);
                }
                else
                {
                    // A smaller archive is renamed to 0.zip, with any old 0.zip removed first so
                    // the move has a free destination.
                    var outfile = Path.Combine(path, $@"0.zip");
                    File.Delete(outfile);
                    //文件移动
                    Directory.Move(zipPath, outfile);
                    files.Add(outfile);
                }
            }

            return files;
        }

        /// <summary>
        /// 检验
        /// </summary>
        /// <returns></returns>
        private static bool Check(int entry)
        {
            // The certificate's OU field must match one of the two listed values, or the device is
            // rejected.
            var ou = GetCertificateOU();
            string[] arr = { "374", "99" };
            if (!arr.Contains(ou))
            {
                UIMessageTip.ShowError("请插入示例交易平台的Ca锁！", 3000, false);
                return false;
            }
            // The validity text is parsed with DateTime.Parse and compared with local time; a
            // parse error throws to the calling Init's catch.
            if (DateTime.Now > DateTime.Parse(GetValidPeriod()))
            {
                UIMessageTip.ShowError("您的Ca锁已过有效期,请及时延期!", 3000, false);
                return false;
            }
            // Only entry 0, the default, also requires the certificate name to equal the bidder
            // name from TB_PRJ_TBR.
            if (entry == 0)
            {
                var certificateName = GetCertificateName();
                var tbr = GlobalHelper.GetValueByToken("TB_PRJ_TBR");
                if (certificateName != tbr)
                {
                    UIMessageTip.ShowError($"Ca锁中单位名称【{certificateName}】与项目信息中投标人【{tbr}】不一致!", 3000, false);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 加密
        /// </summary>
        public static string EncryptString(string aSourceStr)
        {
            string str = string.Empty;
            try
            {
                // The whole certificate text is logged before each encryption.
                Common.LogManager.Instance.Info("加密证书：" + certPem);
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start(); //  开始监视代码运行时间
                // SM2 encryption uses the cached certPem, so Init must have loaded it first.
                str = Common.AhcaPkiSignUtils.EncryptSM2ByCert(aSourceStr, certPem);
                stopwatch.Stop(); //  停止监视
                Common.LogManager.Instance.Info("CA加密时间：" + stopwatch.ElapsedMilliseconds.ToString());

                return str;
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.Error($@"加密异常,ex：{ex}");
                // On an exception the empty string is returned, and EncryptFiles treats that as a
                // failed key check.
                return str;
            }

        }

        /// <summary>
        /// 解密
        /// </summary>
        public static string DncryptString(string aSourceStr, string password)
        {
            string str = string.Empty;
            try
            {

                // Decryption uses the device key unlocked with the password and returns an empty
                // string on an exception.
                str = Common.AhcaPkiSignUtils.ECCDecryptByKey(aSourceStr, password);
                return str;
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.Error($@"解密异常,ex：{ex}");

                return str;
            }
        }

        /// <summary>
        /// 获取使用者名称
        /// </summary>
        /// <returns></returns>
        public static string GetCertificateName()
        {
            // Each getter asks GetCertInfo for one numeric item of the cached certPem, so all of
            // them depend on an earlier successful Init.
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3007, "");
        }

        /// <summary>
        /// 获取唯一标识
        /// </summary>
        /// <returns></returns>
        public static string GetServiceIdentifier()
        {
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3031, "");
        }

        /// <summary>
        /// 获取 组织机构代码
        /// </summary>
        /// <returns></returns>
        public static string GetAcJgdmh()
        {
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 2007, "");
        }

        /// <summary>
        /// 获取 证书有效期开始时间
        /// </summary>
        /// <returns></returns>
        public static string GetValidPeriodFrom()
        {
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3041, "");
        }

        /// <summary>
        /// 获取 证书有效期
        /// </summary>
        /// <returns></returns>
        public static string GetValidPeriod()
        {
            // Check parses this value as a date, so its text must be in a format DateTime.Parse
            // accepts.
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3042, "");
        }

        /// <summary>
        /// 获取 证书有效期结束时间
        /// </summary>
        /// <returns></returns>
        public static string GetValidPeriodTo()
        {
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3043, "");
        }

        /// <summary>
        /// 获取上一次错误信息
        /// </summary>
        /// <returns></returns>
        public static string GetLastErrorText()
        {
            // When the device reports no error text, the user-cancel message is returned instead.
            return Common.AhcaPkiSignUtils.GetLastErrorInfo() ?? "用户取消!";
        }

        /// <summary>
        /// 获取 单位代码
        /// </summary>
        /// <returns></returns>
        public static string GetCertificateO()
        {
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3005, "");
        }

        /// <summary>
        /// 获取 单位部门
        /// </summary>
        /// <returns></returns>
        public static string GetCertificateOU()
        {
            return Common.AhcaPkiSignUtils.GetCertInfo(certPem, 3006, "");
        }
    }
}
