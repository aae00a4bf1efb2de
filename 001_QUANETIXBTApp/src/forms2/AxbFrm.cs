/*
 * Shows a PDF in the embedded signature control, lets the user place seals from a list fetched
 * from the remote service, and then packages the signed PDF into an encrypted bid file. The
 * constructor embeds the viewer and opens the PDF, and Load fetches the seal list with the login
 * token. AddSeal configures the control and starts SaveSealThread, which polls the control until a
 * seal is placed and sends the request to the service. The certificate and signature come back
 * either directly or after a QR code scan polled by QuerySealResultThread, and QuerySignQrcode
 * writes them into the control on the form's thread. generateBtn_Click checks for a seal, saves,
 * encrypts and closes. Closing aborts both threads and clears the static paths.
 */
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.mobileAuth.request.axb;
using QUANETIX.BT.Common.mobileAuth.response.axb;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IO = System.IO;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// 安信标的签章页面-简化版
    /// 主要设备：
    ///  1.手机扫码；
    ///  2.安徽ca驱动--可能需要安装113，114
    ///  3.可选安徽ca的USB Key
    /// </summary>
    public partial class AxbFrm : UIForm
    {
        /// <summary>
        /// Static, so every instance of this form shares them: the constructor sets them and
        /// FormClosed resets them to empty.
        /// </summary>
        private static string _pdfPath = string.Empty;
        private static string _encryptTempDirectory = string.Empty;
        /// <summary>
        /// Assigned only when the constructor gets both a non-blank temp directory and non-null
        /// data, otherwise it stays null; generateBtn_Click reads its FilePath.
        /// </summary>
        private ConfData _confData;

        /// <summary>
        /// 安徽CA的控件，用于盖章，生成投标文件
        /// </summary>
        private AxHWTHRPOSTILLib.AxHWThrPostil axHWPostil;

        /// <summary>
        /// 安信标-印章
        /// </summary>
        private QueryImgCertData queryImgCertData;

        /// <summary>
        /// Starts empty and is replaced by the service's list only when Load succeeds; AddSeal
        /// finds a seal here by exact name.
        /// </summary>
        private List<Seal> seals = new List<Seal>();

        /// <summary>
        /// 保存印章线程
        /// </summary>
        private Thread saveSealThread;

        /// <summary>
        /// 轮询查询结果线程
        /// </summary>
        public Thread querySealResultThread;

        /// <summary>
        /// 手机扫码的窗体
        /// </summary>
        private QUANETIX.BT.App.forms.auth.MobileFrm? mobileFrm;

        /// <summary>
        /// 轮询间隔
        /// </summary>
        private int pollInterval = 1000;

        /// <summary>
        /// 是否为安徽的A角标
        /// </summary>
        private readonly bool abFlag;

        /// <summary>
        /// COM and file-not-found errors while building the viewer are logged and rethrown as a
        /// plain Exception whose message names the helper installer under plugins; other exceptions
        /// propagate unchanged.
        /// </summary>
        public AxbFrm(string pdfPath, string encryptTempDirectory = "", ConfData? confData = null)
        {
            string filePath = Path.Combine(Const.AppDir + "plugins", "安徽CA数字证书助手.exe");
            string message = $"签章驱动加载失败！\n请安装：\n{filePath}";
            try
            {
                InitializeComponent();
                RectColor = StyleHelper.FormTitleColor;
                AipPDFViewerControl aip = new AipPDFViewerControl
                {
                    Dock = DockStyle.Fill,
                    Margin = new Padding(0)
                };
                // Row 1 of the table fills the space below the 50-pixel button row.
                tableLayoutPanel1.Controls.Add(aip, 0, 1);
                // Every later seal, query and save goes through this control handle.
                axHWPostil = aip.AxPostil;
                axHWPostil.NotifyAfterAction += new AxHWTHRPOSTILLib._DHWThrPostilEvents_NotifyAfterActionEventHandler(axHWPostil_NotifyAfterAction);
                axHWPostil.NotifyAsyncCall += new AxHWTHRPOSTILLib._DHWThrPostilEvents_NotifyAsyncCallEventHandler(axHWPostil_NotifyAsyncCall);
                axHWPostil.NotifyBeforeAction += new AxHWTHRPOSTILLib._DHWThrPostilEvents_NotifyBeforeActionEventHandler(axHWPostil_NotifyBeforeAction);
                _pdfPath = pdfPath;
                aip.OpenLocalFile(_pdfPath);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                LogManager.Instance.Error(new string[] { nameof(AxbFrm), ex?.ToString() });
                throw new Exception(message);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                LogManager.Instance.Error(new string[] { nameof(AxbFrm), ex?.ToString() });
                throw new Exception(message);
            }

            // Both values must be given for the encryption settings to be kept.
            if (!string.IsNullOrWhiteSpace(encryptTempDirectory) && confData is not null)
            {
                _encryptTempDirectory = encryptTempDirectory;
                _confData = confData;
            }

            // True only for a multi-stage bid whose method type is "1"; a null confData gives
            // false.
            abFlag = GlobalHelper.IsMultiStageBid && confData?.PbbfEntity?.MethodType == "1";
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds the Win32 WS_EX_COMPOSITED extended style, which double-buffers the form
                // together with its child controls to reduce flicker.
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        private void AxbFrm_Load(object sender, EventArgs e)
        {
            // With abFlag set the user cannot seal, and generateBtn_Click skips the seal check and
            // the save.
            scanSignatureBtn.Enabled = !abFlag;
            /* 请求印章列表参数 */
            string? token = GlobalHelper.QueryLoginData4Axb?.token;
            // Without a token the seal list is never requested, so seals stays empty.
            if (string.IsNullOrWhiteSpace(token))
            {
                UIMessageDialog.ShowInfoDialog(this, "登录失败，请关闭项目，重新进入！", Style);
                return;
            }

            // Runs synchronously on the UI thread while the form loads.
            QueryImgCert query = new QueryImgCert(token, "2");
            QueryImgCertResponse queryImgCertResponse = query.Build().Execute();
            /* 请求印章列表结果 */
            if (queryImgCertResponse.success)
            {
                queryImgCertData = queryImgCertResponse.result;
                seals = queryImgCertData.seals;
                LogManager.Instance.Info($"安信标-印章：{JSONHelper.EntityToJSON(queryImgCertResponse)}");
            }
            else
            {
                // On failure seals keeps its previous contents and queryImgCertData stays null.
                UIMessageDialog.ShowInfoDialog(this, queryImgCertResponse.message, Style);
            }
        }

        private void scanSignatureBtn_Click(object sender, EventArgs e)
        {
            // The page passed on is CurrPage plus one, so a CurrPage of 4 gives start page 5.
            int startPage = axHWPostil.CurrPage + 1;
            int pageCount = axHWPostil.PageCount;
            SealFrm sealFrm = new SealFrm(seals, startPage, pageCount);
            sealFrm.ShowDialog(this);
            // Only a confirmed dialog adds a seal, using the start page computed above and the end
            // page chosen in the dialog.
            if (sealFrm.IsOK)
            {
                AddSeal(sealFrm.SignatureType, sealFrm.SealName, startPage, sealFrm.EndPage);
            }
        }

        /// <summary>
        /// 添加印章/骑缝章
        /// </summary>
        /// <param name="signatureType">签章样式，0:盖章，1:骑缝章，2区间盖章，3全文盖章</param>
        /// <param name="sealName">印章名称</param>
        /// <param name="startPage">起始页</param> 
        /// <param name="endPage">结束页</param>
        private void AddSeal(int signatureType, string sealName, int startPage = 0, int endPage = 0)
        {
            // A return of 0 means no document is open.
            int result = axHWPostil.IsOpened();
            if (result == 0)
            {
                UIMessageDialog.ShowInfoDialog(this, "未打开文档！", Style);
                return;
            }

            // Null when no name matches exactly, including when the list is empty.
            Seal? seal = seals.Find(t => t.sealName == sealName);
            if (seal == null)
            {
                UIMessageDialog.ShowInfoDialog(this, "获取印章失败！", Style);
                return;
            }
            //印章类型 1-公章，2-法人章，4-图片印章
            string sealTypeID = "4";
            // A name equal to "公章" gives "1", a name containing "法人章" gives "2", any other gives
            // "4".
            if (seal.sealName == "公章")
            {
                sealTypeID = "1";
            }
            if (seal.sealName.Contains("法人章"))
            {
                sealTypeID = "2";
            }
            using Image sealImg = Util.SaveDataUriAsImageFile($@"data:image/{seal.imgFormat};base64,{seal.sealData}");
            int width = sealImg.Width;
            int height = sealImg.Height;
            // Both values come from app settings and are joined with "||" into SET_ADDITIN_INFO
            // below.
            string kztm = Util.GetAppSettingsValueByKey("djId");
            string password = Util.GetAppSettingsValueByKey("djPwd");
            /* 签章 */
            axHWPostil.SetValue("SET_JAVA_SIGNMODE", "1");
            //设置临时标识格式 不计入文件数据
            axHWPostil.SetValue("SET_TEMPFLAG_MODE_ADD", "65536");
            //设置自定义信息
            axHWPostil.SetValue("SET_ADDITIN_INFO", $"{kztm}||{password}||32768");
            //设置印章信息
            axHWPostil.SetValue("SET_JMJSERVER_GMCERTDATA", queryImgCertData.signCert);
            // The certificate and mode values are set before this Login, and the seal data is
            // prestored after it.
            axHWPostil.Login("", 1, 65535, "CLOUDCERT", "");
            
            // For a 120 by 120 image of seal type 1 the value reads
            // SEALLIST:1-001||公章||BMPDATA:120,120, followed by the base64 data and a semicolon.
            axHWPostil.SetValue("SET_PRESTORE_SEALDATA", $"SEALLIST:{sealTypeID}-001||{seal.sealName}||BMPDATA:{width},{height},{seal.sealData};");
            axHWPostil.SetValue("DEL_FORCETYPE_VALUE", "32768");

            #region 签章样式
            // Type 0 matches no branch, so no action is set here for a plain seal.
            if (signatureType == 1) //骑缝章
            {
                axHWPostil.CurrAction = 2568;
            }
            else if (signatureType == 2) //区间盖章
            {
                axHWPostil.SetValue("SET_MULTISEAL_STARTPAGE", startPage.ToString()); //起始页
                axHWPostil.SetValue("SET_MULTISEAL_ENDPAGE", endPage.ToString()); //结束页
                axHWPostil.CurrAction = 4360;
            }
            else if (signatureType == 3) //全文盖章
            {
                // Full-text sealing sets only the end page, to the document's page count; the
                // start page is not set in this branch.
                int pageCount = axHWPostil.PageCount;
                axHWPostil.SetValue("SET_MULTISEAL_ENDPAGE", pageCount.ToString());
                axHWPostil.CurrAction = 15624;
            }
            #endregion

            // Each seal request starts its own thread, which waits for the user to place the seal
            // on the page; the one of an earlier request still waiting is stopped.
            saveSealThread?.Abort();
            // The thread runs SaveSealThread, which loops until it is aborted.
            saveSealThread = new Thread(SaveSealThread);
            saveSealThread.Start();
        }

        /// <summary>
        /// These three handlers, attached in the constructor, only write the call or action id to
        /// the console.
        /// </summary>
        private void axHWPostil_NotifyAsyncCall(object sender, AxHWTHRPOSTILLib._DHWThrPostilEvents_NotifyAsyncCallEvent e)
        {
            Console.WriteLine("NotifyAsyncCall:" + e.lCallID.ToString());
        }

        private void axHWPostil_NotifyBeforeAction(object sender, AxHWTHRPOSTILLib._DHWThrPostilEvents_NotifyBeforeActionEvent e)
        {
            Console.WriteLine("NotifyBeforeAction:" + e.lActionType.ToString());
        }

        private void axHWPostil_NotifyAfterAction(object sender, AxHWTHRPOSTILLib._DHWThrPostilEvents_NotifyAfterActionEvent e)
        {
            Console.WriteLine("NotifyAfterAction:" + e.lActionType.ToString());
        }

        /// <summary>
        /// 保存印章线程
        /// </summary>
        private void SaveSealThread()
        {
            // The loop tests the thread held in the field rather than the running thread; it ends
            // through Abort, called here, in QuerySealResultThread or on closing.
            while (saveSealThread?.IsAlive == true)
            {
                //"" -> UI盖了印章 (the control is asked on its own thread, the form's)
                string requestStr = (string)Invoke(new Func<string>(() => axHWPostil.GetValueEx("GET_AIPSIGN_ORIDATA", 3, "", 0, "")));
                // An empty value means no seal has been placed yet, so the control is asked again
                // after 500 ms.
                if (string.IsNullOrWhiteSpace(requestStr))
                {
                    Thread.Sleep(500);
                    continue;
                }
                // The token and business id come from the global login data.
                QueryLoginData? queryLoginData = GlobalHelper.QueryLoginData4Axb;
                CreateSignQrcodeTask create = new CreateSignQrcodeTask(queryLoginData.token, GlobalHelper.YwUuid4Axb, requestStr);
                // null when the request fails (the network, the service): made again on the next pass
                CreateSignQrcodeTaskResponse createSignQrcodeTaskResponse = create.Build().Poll("安信标-签名二维码");
                // On a null or unsuccessful response the loop sleeps pollInterval and reads the
                // request data again.
                if (createSignQrcodeTaskResponse?.success == true)//有手机签版本方案启动
                {
                    LogManager.Instance.Info($"安信标-签名二维码：{JSONHelper.EntityToJSON(createSignQrcodeTaskResponse)}");
                    CreateSignQrcodeData createSignQrcodeData = createSignQrcodeTaskResponse.result;
                    if (createSignQrcodeData.signb)//签过章据了，直接签
                    {
                        // When signb is set the result is queried once; on success this thread
                        // aborts itself, otherwise the whole request is repeated after the sleep.
                        bool signb = QuerySignQrcode(createSignQrcodeData.qcid);
                        if (signb) saveSealThread?.Abort();
                    }
                    else
                    {
                        // Any earlier polling thread is aborted before a new one starts polling
                        // this qcid.
                        querySealResultThread?.Abort();
                        querySealResultThread = new Thread(QuerySealResultThread);
                        querySealResultThread.Start(createSignQrcodeData.qcid);

                        mobileFrm = new QUANETIX.BT.App.forms.auth.MobileFrm(5, createSignQrcodeData.image, createSignQrcodeData.scanMode);
                        // ShowDialog blocks this thread until the dialog closes, which
                        // QuerySignQrcode does once a signature arrives.
                        mobileFrm.ShowDialog(this);
                    }
                }
                Thread.Sleep(pollInterval);
            }
        }

        /// <summary>
        /// 查询印章线程
        /// </summary>
        private void QuerySealResultThread(object qcid)
        {
            // Polls every pollInterval (1000 ms) until a result arrives, then aborts the save
            // thread and finally itself, which ends the loop.
            while (querySealResultThread?.IsAlive == true)
            {
                // A null qcid stays null through the conditional call.
                bool signb = QuerySignQrcode(qcid?.ToString());
                if (signb)
                {
                    saveSealThread?.Abort();
                    querySealResultThread?.Abort();
                }
                Thread.Sleep(pollInterval);
            }
        }

        /// <summary>
        /// Returns true only for a successful response; a null or unsuccessful one returns false
        /// and changes nothing.
        /// </summary>
        private bool QuerySignQrcode(string qcid)
        {
            QuerySignQrcodeTask query = new QuerySignQrcodeTask(qcid);
            // null when the query fails (the network, the service): no result yet
            QuerySignQrcodeTaskResponse querySignQrcodeTaskResponse = query.Build().Poll("安信标-签名结果");
            if (querySignQrcodeTaskResponse?.success == true)
            {
                LogManager.Instance.Info($"安信标-签名结果：{JSONHelper.EntityToJSON(querySignQrcodeTaskResponse)}");
                mobileFrm?.Close();
                // Writes the returned certificate and signature into the control, on its own thread
                // (the form's), which finishes the pending seal.
                Invoke(new Func<int>(() => axHWPostil.SetValueEx($"SET_AIPSIGN_ORIDATA:{querySignQrcodeTaskResponse.result.signCert}", 3, 2, querySignQrcodeTaskResponse.result.signData)));
                return true;
            }
            return false;
        }

        private void generateBtn_Click(object sender, EventArgs e)
        {
            // Disabled for the whole operation and enabled again in the finally block, even after
            // an early return.
            generateBtn.Enabled = false;
            string tempFile = string.Empty;
            string tempFileWithoutPassWord = string.Empty;

            // Starts as false and empty, and is replaced by the result of EncryptFiles.
            Tuple<bool, List<string>> tuple = new Tuple<bool, List<string>>(false, new List<string>());
            try
            {
                #region 生成投标文件
                WaitHelper.Show("正在压缩和加密中，请稍候...");
                //A角
                if (!abFlag)
                {
                    #region 验章步骤
                    // Walks the current user's notes from an empty key until GetNextNote returns
                    // an empty key; a note of type "251" with text "2" counts as the seal.
                    bool signFlag = false;
                    string currentUserId = axHWPostil.GetCurrUserID();
                    string nodeKey = string.Empty;
                    nodeKey = axHWPostil.GetNextNote(currentUserId, 0, nodeKey);

                    while (StringExtend.IsNotNull(nodeKey))
                    {
                        string noteType = axHWPostil.GetValueEx(nodeKey, 12, "", 0, ""); //批注类型
                        string noteText = axHWPostil.GetValueEx(nodeKey, 38, "", 0, ""); //批注内容
                        if ("251".Equals(noteType) && "2".Equals(noteText))
                        {
                            signFlag = true;
                            LogManager.Instance.Warn($"安签宝签章校验成功,{GlobalHelper.TbFileName},{GlobalHelper.QueryLoginData4Axb.entName},{noteText}");
                            break;
                        }
                        nodeKey = axHWPostil.GetNextNote(currentUserId, 0, nodeKey);
                    }
                    // Without a matching note nothing is saved or encrypted; the finally block
                    // still runs.
                    if (!signFlag)
                    {
                        WaitHelper.Close();
                        UIMessageDialog.ShowInfoDialog(this, "未检测到公章！", Style);
                        return;
                    }

                    // The sealed document overwrites _pdfPath; a return of 0 is treated as
                    // failure.
                    int ret = axHWPostil.SaveTo(_pdfPath, "pdf", 0);
                    if (ret == 0)
                    {
                        WaitHelper.Close();
                        UIMessageDialog.ShowInfoDialog(this, "签章保存失败，请重新签章！", Style);
                        return;
                    }
                    #endregion
                }

                #region 加密止拷贝，读取投标文件
                // Copies the PDF, sealed or, with abFlag, unchanged, into the bid folder under
                // TbFileName, overwriting any file already there.
                File.Copy(sourceFileName: _pdfPath, destFileName: Path.Combine(_confData.FilePath, GlobalHelper.TbFileName), true);
                string? bdh = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");
                // Both names come from the token value: bdh "B01" gives B01.JMTBWJ and B01.WJMTBWJ
                // in the temp directory.
                string? encryptFileName = $"{bdh}.JMTBWJ";
                string? encryptFileWithoutPassWord = $"{bdh}.WJMTBWJ";

                tempFile = IO.Path.Combine(PathHelper.AppTempCopeDir, encryptFileName);
                tempFileWithoutPassWord = IO.Path.Combine(PathHelper.AppTempCopeDir, encryptFileWithoutPassWord);
                LogManager.Instance.Info(new string[] { "---------------------已加密的投标文件 生成开始---------------------" });
                // The abFlag argument passed here is the constant false, not the field.
                tuple = AhCaService.EncryptFiles(this, _confData.FilePath, AuthTpyeEnum.Zwb, _encryptTempDirectory, tempFile, new Signs(), abFlag: false);
                // On failure the form stays open, and finally deletes the temp files and
                // re-enables the button.
                if (!tuple.Item1) return;
                LogManager.Instance.Info(new string[] { "---------------------已加密的投标文件 生成结束---------------------" });
                CommonService.SaveTbFile(this, AuthTpyeEnum.Zwb, _confData, bdh!, encryptFileName, tempFile, encryptFileWithoutPassWord, tempFileWithoutPassWord, tuple);
                #endregion

                // Closing raises FormClosing and FormClosed, which abort the threads and delete
                // the encryption temp directory.
                Close();
                #endregion
            }
            catch (OutOfMemoryException ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, "内存溢出", UIStyle.Red);
                LogManager.Instance.Info(new string[] { $"{ex}" });
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Red);
                LogManager.Instance.Info(new string[] { $"{ex}" });
            }
            finally
            {
                // Runs on every path; if the failure came before the temp paths were set, they are
                // still empty.
                FileHelper.DeleteFile(tempFile);
                FileHelper.DeleteFile(tempFileWithoutPassWord);
                // Pending window messages are processed before the button is enabled again.
                System.Windows.Forms.Application.DoEvents();
                generateBtn.Enabled = true;
            }
        }

        private void AxbFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both polling threads are stopped before the form goes, so they stop calling Invoke
            // on it.
            querySealResultThread?.Abort();
            saveSealThread?.Abort();
        }

        private void AxbFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Recursively deletes the encryption temp directory, then empties both static paths so
            // a later form starts clean.
            if (StringExtend.IsNotNull(_encryptTempDirectory))
            {
                //清空上次生成的投标文件和压缩包的路径
                FileHelper.DeleteDir(_encryptTempDirectory, true);
            }

            _encryptTempDirectory = string.Empty;
            _pdfPath = string.Empty;

        }
    }
}
