/*
 * Shows a PDF in an embedded signing ActiveX control and, when given an encryption temp directory
 * and configuration, turns the signed PDF into encrypted bid files. The constructor stores the PDF
 * path and encryption settings and reveals the bottom button panel only when both optional
 * arguments are supplied. Load opens the file in the control. OK checks for a seal (unless in
 * multi-stage mode), saves, copies the PDF into the configured folder, encrypts, and hands the
 * results to the shared save routine. Closing deletes the temp directory and resets the static
 * path fields, which are shared by every instance of the form.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxHWTDPOSTILLib;

using QUANETIX.UI;

namespace QUANETIX.BT.App.forms2
{
    public partial class PdfViewFrm : UIForm
    {
        /// <summary>
        /// Static, so it is set by each constructor call and cleared on FormClosed for all
        /// instances alike.
        /// </summary>
        private static string _pdfPath = string.Empty;
        private static string _encryptTempDirectory = string.Empty;
        private ConfData _confData;
        /// <summary>
        /// True only for a multi-stage bid whose method type is "1"; it changes the viewer's
        /// display and skips the seal check on OK.
        /// </summary>
        private readonly bool abFlag;

        public PdfViewFrm(string pdfPath, string encryptTempDirectory = "", ConfData confData = null)
        {
            // The error text is prepared first because creating the ActiveX control inside
            // InitializeComponent can throw COMException or FileNotFoundException. Both are logged
            // and rethrown as a plain Exception pointing the user to the bundled helper installer.
            string caPath = Path.Combine($@"{Const.AppDir}plugins", @"安徽CA数字证书助手.exe");
            string errMs = $"签章驱动加载失败！\n请安装：\n{caPath}";
            try
            {
                InitializeComponent();
            }
            catch (COMException ex)
            {
                LogManager.Instance.Error("PdfViewFrm", ex.ToString());
                throw new Exception(errMs);
            }
            catch (FileNotFoundException ex)
            {
                LogManager.Instance.Error("PdfViewFrm", ex.ToString());
                throw new Exception(errMs);
            }
            RectColor = StyleHelper.FormTitleColor;
            _pdfPath = pdfPath;
            // Without both values the designer keeps the button panel hidden, so OK is unreachable
            // and _confData stays null for the form's lifetime.
            if (!string.IsNullOrWhiteSpace(encryptTempDirectory) && confData != null)
            {
                uiPanel2.Visible = true;
                _encryptTempDirectory = encryptTempDirectory;
                _confData = confData;
            }
            // The null-conditional chain makes a null confData or entity yield false rather than
            // throwing.
            this.abFlag = GlobalHelper.IsMultiStageBid && confData?.PbbfEntity?.MethodType == "1";
        }

        [DllImport("kernel32.dll")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        private void PdfViewFrm_Load(object sender, EventArgs e)
        {
            // In multi-stage mode the control's menu, toolbar and view settings are overridden
            // with control-specific numeric options.
            if (abFlag)
            {
                axHWTDPostil1.ShowScrollBarButton = 1;  //工具栏，左侧，部分显示
                axHWTDPostil1.ShowDefMenu = 0;
                axHWTDPostil1.ShowToolBar = 0;
                axHWTDPostil1.ShowView = 129;
            }

            // A blank or missing path leaves the viewer empty with no message; LoadFile returning
            // 0 is treated as failure.
            if (!string.IsNullOrWhiteSpace(_pdfPath) && File.Exists(_pdfPath))
            {
                int loadRet = axHWTDPostil1.LoadFile(_pdfPath);
                if (loadRet == 0)
                {
                    UIMessageDialog.ShowInfoDialog(this, "打开失败！");
                }
            }
        }

        private void uiButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void uiButtonOk_Click(object sender, EventArgs e)
        {
            // Disabled against repeated clicks; the finally block re-enables it even after the
            // early returns below.
            this.uiButtonOk.Enabled = false;
            string encryptFilePath = string.Empty;
            string plainFilePath = string.Empty;
            var encryptResult = new Tuple<bool, System.Collections.Generic.List<string>>(false, new System.Collections.Generic.List<string>());
            try
            {
                if (!this.abFlag)
                {
                    // Walks the current user's notes, passing the previous key to GetNextNote
                    // until it returns null or empty. The first note whose two queried values
                    // equal "251" and "2" counts as a seal.
                    bool signFlag = false;
                    string currentUserId = axHWTDPostil1.GetCurrUserID();
                    string nodeKey = string.Empty;
                    nodeKey = axHWTDPostil1.GetNextNote(currentUserId, 0, nodeKey);
                    while (nodeKey.IsNotNull())
                    {
                        string noteType = axHWTDPostil1.GetValueEx(nodeKey, 12, "", 0, "");
                        string noteText = axHWTDPostil1.GetValueEx(nodeKey, 38, "", 0, "");
                        if ("251".Equals(noteType) && "2".Equals(noteText))
                        {
                            signFlag = true;
                            break;
                        }
                        nodeKey = axHWTDPostil1.GetNextNote(currentUserId, 0, nodeKey);
                    }
                    if (!signFlag)
                    {
                        UIMessageDialog.ShowInfoDialog(this, "未检测到公章！", this.Style);
                        return;
                    }
                    else
                    {
                        // Overwrites the source PDF in place with the signed version; a 0 result
                        // aborts before any copy or encryption.
                        int ret = axHWTDPostil1.SaveTo(_pdfPath, "pdf", 0);
                        if (ret == 0)
                        {
                            WaitHelper.Close();
                            UIMessageDialog.ShowInfoDialog(this, "签章保存失败，请重新签章！", Style);
                            return;
                        }
                        LogManager.Instance.Warn("CA锁签章校验成功," + GlobalHelper.TbFileName);
                    }
                }

                // Overwrites any existing file of that name; in multi-stage mode this runs without
                // any seal check.
                File.Copy(_pdfPath, Path.Combine(_confData.FilePath, GlobalHelper.TbFileName), true);
                //投标文件生成

                string bdh = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");//标段号
                // Both names derive from the section number, e.g. "01" gives "01.JMTBWJ" and
                // "01.WJMTBWJ" in the temp copy folder.
                string encryptFileName = $"{bdh}.JMTBWJ";
                string plainFileName = $"{bdh}.WJMTBWJ";

                encryptFilePath = Path.Combine(PathHelper.AppTempCopeDir, encryptFileName);
                plainFilePath = Path.Combine(PathHelper.AppTempCopeDir, plainFileName);

                LogManager.Instance.Info("---------------------已加密的投标文件 生成开始---------------------");
                encryptResult = AhCaService.EncryptFiles(this, _confData.FilePath, AuthTpyeEnum.Ahca, _encryptTempDirectory, encryptFilePath, new Signs(), false);

                LogManager.Instance.Info("---------------------已加密的投标文件 生成结束---------------------");
                // On failure the form stays open; the finally block still deletes any partial
                // outputs.
                if (!encryptResult.Item1)
                    return;

                // Both output paths are deleted in the finally block right after this call, so the
                // call must be done with them before it returns.
                CommonService.SaveTbFile(this, AuthTpyeEnum.Ahca, _confData, bdh, encryptFileName, encryptFilePath, plainFileName, plainFilePath, encryptResult);

                Close();
            }
            catch (OutOfMemoryException oom)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, "内存溢出", UIStyle.Info);
                LogManager.Instance.Info($"{oom}");
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Info);
                LogManager.Instance.Info($"{ex}");
            }
            finally
            {
                // Runs on every path, including early returns; DoEvents flushes pending messages
                // before the button is re-enabled.
                FileHelper.DeleteFile(encryptFilePath);
                FileHelper.DeleteFile(plainFilePath);
                Application.DoEvents();
                this.uiButtonOk.Enabled = true;
            }
        }

        private void axHWTDPostil1_NotifyAfterAction(object sender, _DHWTDPostilEvents_NotifyAfterActionEvent e)
        {
            // Only an import action with lType 0 is handled. A certificate subject that differs
            // from the project's bidder name only raises a warning and does not block signing.
            switch ((lActionType)e.lActionType)
            {
                case lActionType.lIMPORT:
                    if (e.lType == 0)
                    {
                        string subject = axHWTDPostil1.CurrSubjectName;
                        string tbr = GlobalHelper.GetValueByToken("TB_PRJ_TBR");
                        if (subject != tbr)
                        {
                            UIMessageDialog.ShowWarningDialog(this, "ca锁中单位名称【" + subject + "】与项目信息中投标人【" + tbr + "】不一致!", UIStyle.Warn);
                        }
                    }
                    break;
            }
        }

        private void PdfViewFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes the encryption temp directory and its contents.
            if (_encryptTempDirectory.IsNotNull())
            {
                FileHelper.DeleteDir(_encryptTempDirectory, true);
            }
            _encryptTempDirectory = string.Empty;
            _pdfPath = string.Empty;
        }

        private void ClearMemory(object sender, EventArgs e)
        {
            // Collects, waits for finalizers, then collects again so objects freed by finalizers
            // are reclaimed too. On NT, passing -1 for both sizes asks Windows to trim the process
            // working set.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_EX_COMPOSITED paints the window and its children double-buffered, reducing
                // flicker while the embedded control redraws.
                cp.ExStyle |= 0x02000000;// WS_EX_COMPOSITED     
                return cp;
            }
        }
    }
}
