/*
 * Shows a PDF bid document in an embedded signing viewer, checks that it carries a company seal,
 * then encrypts it and saves the bid files. The constructor builds the controls and stores the
 * paths in static fields. Load finds the signing add-in, sets up its toolbar and opens the PDF.
 * Clicking OK or the custom toolbar tool runs the signature check, copy, encryption and save in
 * that order. Closing the form deletes the encryption temp directory and resets the static paths.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.mobileAuth;
using QUANETIX.BT.Common.mobileAuth.response.eqianbao;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// A modal signing window; its OK logic runs from both the hidden OK button and toolbar tool
    /// "100000".
    /// </summary>
    public class EsignFrm : UIForm
    {
        /// <summary>
        /// Set only in Load, when an add-in with the matching ProgId is found; it stays null
        /// otherwise, and the `?.` calls elsewhere then do nothing.
        /// </summary>
        public iWebPDFAddinLib.IiWebPDFFun iWebPDFFun;
        ConfData _confData;
        /// <summary>
        /// True for a multi-stage bid whose method type is "1"; it skips the seal check, changes
        /// the scan-code tool's state and is passed to encryption.
        /// </summary>
        private readonly bool abFlag;

        private QUANETIX.UI.UIPanel uiPanel2;
        private QUANETIX.UI.UIButton uiButtonCancel;
        private QUANETIX.UI.UIButton uiButtonOk;
        private QUANETIX.UI.UIPanel uiPanel1;
        private AxiStylePDF.AxSPApplication axSPApplication1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// These paths are static, so every instance shares them; each constructor overwrites them
        /// and FormClosed clears them.
        /// </summary>
        public static string _pdfPath = string.Empty;
        static string _encryptTempDirectory = string.Empty;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pdfPath"></param>
        /// <param name="encryptTempDirectory">
        /// 加密文件临时存放目录
        /// </param>
        /// <param name="confData"></param>
        public EsignFrm(string pdfPath, string encryptTempDirectory = "", ConfData confData = null)
        {
            // The message names the bundled installer so the user knows what to install when the
            // ActiveX viewer cannot be created.
            string installerPath = Path.Combine(Const.AppDir, "plugins", "iSignature", "Installer.exe");
            string install = $"签章驱动加载失败！\n请安装：\n{ installerPath }";

            try
            {
                // Creating the ActiveX host fails with COMException or FileNotFoundException when
                // the driver is not registered or present; both are logged and rethrown as a plain
                // Exception carrying the install message.
                InitializeComponent();
            }
            catch (COMException e)
            {
                LogManager.Instance.Error(nameof(EsignFrm), e?.ToString());

                throw new Exception(install);
            }
            catch (FileNotFoundException e)
            {
                LogManager.Instance.Error(nameof(EsignFrm), e?.ToString());

                throw new Exception(install);
            }

            this.RectColor = StyleHelper.FormTitleColor;

            // With the bottom button panel hidden, the user triggers OK through the custom toolbar
            // tool added in Load.
            uiPanel2.Visible = false;

            _pdfPath = pdfPath; _encryptTempDirectory = encryptTempDirectory; _confData = confData;
            abFlag = GlobalHelper.IsMultiStageBid && confData?.PbbfEntity?.MethodType == "1";
        }

        private void EsignFrm_Load(object sender, EventArgs e)
        {

            // Scans the viewer's COM add-ins and keeps the first one whose ProgId matches; the
            // loop stops at that match.
            for (int count = axSPApplication1.COMAddins.Count, i = 0; i < count; i++)
            {
                if ("KingGrid.iWebPDFFun" == axSPApplication1.COMAddins[i].ProgId)
                {
                    iWebPDFFun = (iWebPDFAddinLib.IiWebPDFFun)axSPApplication1.COMAddins[i].Object;
                    break;
                }
            }

            if (iWebPDFFun != null)
            {
                iWebPDFFun.SetFieldByName("AppSecret", $"{Util.GetAppSettingsValueByKey("esign2")}");
                // Adds the custom tool with id "100000"; OnToolsClick matches this id to run the
                // OK logic, so both must stay in step.
                iWebPDFFun.AppendTools("100000", "生成投标文件", 1);
                SwitchBuildState("100000", true);

                iWebPDFFun.ShowPostil = false;
                iWebPDFFun.EnableTools("打开文档;保存文档;全部保存;打印文档", 2);
                iWebPDFFun.EnableTools("全文批阅;批阅选项", 2);
                iWebPDFFun.EnableTools("电子签章;盖骑缝章;二维条码", 2);
                iWebPDFFun.EnableTools("签章验证;批量签章;批量撤章", 2);
                iWebPDFFun.EnableTools("左旋转;右旋转;", 2);

                // The scan-code signing tool gets a different state depending on abFlag.
                if (abFlag)
                {
                    iWebPDFFun.EnableTools("扫码签章", 0);
                }
                else
                {
                    iWebPDFFun.EnableTools("扫码签章", 1);
                }

                iWebPDFFun.ShowTabBarVisible = false; //可将此参数设置为true 测试界面显示效果
                iWebPDFFun.ShowMenus = false;   //true时显示菜单

                // If the file does not exist, nothing is opened and no message is shown.
                if (File.Exists(_pdfPath))
                {
                    //关闭文档
                    this.WebPDFClose();

                    //打开投标文件
                    var re = iWebPDFFun.WebOpenLocalFile(_pdfPath);
                    // A result of 0 means the open failed; the form shows a message and stays open
                    // without a document.
                    if (re == 0)
                    {
                        UIMessageDialog.ShowInfoDialog(this, "打开失败！");
                        return;
                    }
                    else
                    {
                        iWebPDFFun.Zoom = 100;
                    }
                }


            }


        }

        private void uiButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// Disables both triggers first so a second click cannot start a parallel run; finally
        /// always re-enables them, including after early returns.
        /// </summary>
        private void uiButtonOk_Click(object sender, EventArgs e)
        {
            SwitchBuildState("100000", false);

            string encryptFilePath = string.Empty;
            string plainFilePath = string.Empty;

            Tuple<bool, List<string>> res = new Tuple<bool, List<string>>(false, new List<string>());

            try
            {
                WaitHelper.Show("正在压缩和加密中，请稍候...");
                //投标文件检查
                if (!abFlag)
                {
                    // A result of 1 blocks saving until the pending signature is confirmed.
                    int ret = iWebPDFFun.HasPreSignature();
                    if (ret == 1)
                    {
                        WaitHelper.Close();
                        UIMessageDialog.ShowInfoDialog(this, "未确认签章，请【确认签章】！", Style);
                        return;
                    }

                    bool bln = false;
                    SignatureInfo signatureInfo = null;
                    int count = iWebPDFFun.SignatureCount();
                    if (count > 0)
                    {
                        // The signature data is XML deserialized into SignatureInfo; the check
                        // passes only when at least one item has SealType "2".
                        string signatureData = iWebPDFFun.SignatureItem(-1);
                        signatureInfo = XmlHelper.Deserialize<SignatureInfo>(signatureData);
                        bln = signatureInfo.Items.ItemList.Exists(s => s.SealType == "2");
                    }

                    if (!bln)
                    {
                        WaitHelper.Close();
                        UIMessageDialog.ShowInfoDialog(this, "未检测到公章，请先签章！", Style);
                        return;
                    }

                    // Logs the first matching seal item as JSON, together with the file name and
                    // organisation name.
                    var item = signatureInfo.Items.ItemList.Find(s => s.SealType == "2");
                    LogManager.Instance.Warn($"e签盾签章校验成功," +
                        $"{GlobalHelper.TbFileName}," +
                        $"{GlobalHelper.QueryLoginTaskData.orgName}," +
                        $"{JSONHelper.EntityToJSON(item)}");
                }



                // Overwrites any existing file with the same name in the configured output folder.
                File.Copy(_pdfPath, Path.Combine(_confData.FilePath, GlobalHelper.TbFileName), true);


                var bdh = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");

                // The bid section number names both outputs: for example "A01" gives "A01.JMTBWJ"
                // for the encrypted file and "A01.WJMTBWJ" for the plain one.
                var jmtbFileName = bdh + ".JMTBWJ";

                var wjmtbFileName = bdh + ".WJMTBWJ";

                //投标文件加密
                encryptFilePath = System.IO.Path.Combine(PathHelper.AppTempCopeDir, jmtbFileName);

                plainFilePath = System.IO.Path.Combine(PathHelper.AppTempCopeDir, wjmtbFileName);

                LogManager.Instance.Info("---------------------已加密的投标文件 生成开始---------------------");

                res = AhCaService.EncryptFiles(this, _confData.FilePath, AuthTpyeEnum.eqianbao, _encryptTempDirectory,
                    encryptFilePath, new Signs(), abFlag);

                // On failure the method returns here, and finally still deletes the temp files and
                // re-enables the triggers.
                if (!res.Item1)
                    return;

                LogManager.Instance.Info("---------------------已加密的投标文件 生成结束---------------------");

                //保存为签章文件
                CommonService.SaveTbFile(this, AuthTpyeEnum.eqianbao, _confData, bdh,
                    jmtbFileName, encryptFilePath, wjmtbFileName, plainFilePath, res);

                //关闭文件
                this.WebPDFClose();

                // The form closes only after saving succeeds; FormClosed then removes the temp
                // directory.
                this.Close();
            }
            catch (OutOfMemoryException ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, "内存溢出", UIStyle.Red);
                LogManager.Instance.Info($"{ex}");
            }
            catch (Exception ex)
            {
                // Any other failure is shown to the user and logged in full, and the form stays
                // open so the user can retry.
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, $"{ex.Message}", UIStyle.Red);
                LogManager.Instance.Info($"{ex}");
            }
            finally
            {
                // Both temp copies are removed whether encryption and saving succeeded or not.
                FileHelper.DeleteFile(encryptFilePath);
                FileHelper.DeleteFile(plainFilePath);

                Application.DoEvents();

                SwitchBuildState("100000", true);

            }


        }

        private void EsignFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes the encryption temp directory recursively, then clears the shared paths so a
            // later instance does not reuse them.
            if (_encryptTempDirectory.IsNotNull())
            {
                FileHelper.DeleteDir(_encryptTempDirectory, true);
            }

            _encryptTempDirectory = string.Empty;
            _pdfPath = string.Empty;
            this.WebPDFClose();
        }

        /// <summary>
        /// Calls WebClose only while a document is open, so calling this repeatedly does nothing
        /// after the first close.
        /// </summary>
        public void WebPDFClose()
        {
            // 关闭投标文件
            if (iWebPDFFun?.isOpen == 1)
                iWebPDFFun.WebClose();
        }

        /// <summary>
        /// Runs a full collection and finalizer pass. On NT platforms it then passes -1 for both
        /// sizes to SetProcessWorkingSetSize, which asks Windows to trim the process working set.
        /// </summary>
        private void ClearMemory(object sender, EventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        /// <summary>
        /// 处理自定义工具事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void axSPApplication1_OnToolsClick(object sender, AxiStylePDF._ISPApplicationEvents_OnToolsClickEvent e)
        {
            // Only the custom tool id added in Load starts the OK logic; clicks on other tools are
            // ignored here.
            if (e.nIndex == 100000)
            {
                uiButtonOk_Click(null, null);

            }
        }

        /// <summary>
        /// 管理签章界面 按钮
        /// </summary>
        /// <param name="strIndex"></param>
        /// <param name="blEnabled"></param>
        private void SwitchBuildState(string strIndex, bool blEnabled)
        {
            //switch按纽
            iWebPDFFun?.EnableUserTools(strIndex, blEnabled);
            // The form's OK button follows the same enabled state as the toolbar tool, even when
            // no add-in was found.
            uiButtonOk.Enabled = blEnabled;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds an extended window style bit to the base parameters each time the window
                // handle is created.
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The viewer fills the upper panel, and the button panel is docked at the bottom. The
        /// viewer's initial state comes from the form's resources, and its tool-click event and the
        /// form's Load and FormClosed handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EsignFrm));
            this.uiPanel2 = new QUANETIX.UI.UIPanel();
            this.uiButtonCancel = new QUANETIX.UI.UIButton();
            this.uiButtonOk = new QUANETIX.UI.UIButton();
            this.uiPanel1 = new QUANETIX.UI.UIPanel();
            this.axSPApplication1 = new AxiStylePDF.AxSPApplication();
            this.uiPanel2.SuspendLayout();
            this.uiPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axSPApplication1)).BeginInit();
            this.SuspendLayout();
            // 
            // uiPanel2
            // 
            this.uiPanel2.Controls.Add(this.uiButtonCancel);
            this.uiPanel2.Controls.Add(this.uiButtonOk);
            this.uiPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uiPanel2.FillColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.uiPanel2.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiPanel2.Location = new System.Drawing.Point(0, 605);
            this.uiPanel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.uiPanel2.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiPanel2.Name = "uiPanel2";
            this.uiPanel2.RectColor = System.Drawing.Color.Transparent;
            this.uiPanel2.Size = new System.Drawing.Size(1000, 55);
            this.uiPanel2.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiPanel2.StyleCustomMode = true;
            this.uiPanel2.TabIndex = 2;
            this.uiPanel2.Text = null;
            // 
            // uiButtonCancel
            // 
            this.uiButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiButtonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uiButtonCancel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiButtonCancel.Location = new System.Drawing.Point(896, 12);
            this.uiButtonCancel.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiButtonCancel.Name = "uiButtonCancel";
            this.uiButtonCancel.Size = new System.Drawing.Size(85, 30);
            this.uiButtonCancel.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiButtonCancel.TabIndex = 1;
            this.uiButtonCancel.Text = "取消";
            this.uiButtonCancel.Click += new System.EventHandler(this.uiButtonCancel_Click);
            // 
            // uiButtonOk
            // 
            this.uiButtonOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiButtonOk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uiButtonOk.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiButtonOk.Location = new System.Drawing.Point(792, 12);
            this.uiButtonOk.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiButtonOk.Name = "uiButtonOk";
            this.uiButtonOk.Size = new System.Drawing.Size(85, 30);
            this.uiButtonOk.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiButtonOk.TabIndex = 0;
            this.uiButtonOk.Text = "确定";
            this.uiButtonOk.Click += new System.EventHandler(this.uiButtonOk_Click);
            // 
            // uiPanel1
            // 
            this.uiPanel1.Controls.Add(this.axSPApplication1);
            this.uiPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiPanel1.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiPanel1.Location = new System.Drawing.Point(0, 35);
            this.uiPanel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.uiPanel1.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiPanel1.Name = "uiPanel1";
            this.uiPanel1.Size = new System.Drawing.Size(1000, 570);
            this.uiPanel1.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiPanel1.TabIndex = 3;
            this.uiPanel1.Text = null;
            // 
            // axSPApplication1
            // 
            this.axSPApplication1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axSPApplication1.Enabled = true;
            this.axSPApplication1.Location = new System.Drawing.Point(0, 0);
            this.axSPApplication1.Margin = new System.Windows.Forms.Padding(0);
            this.axSPApplication1.Name = "axSPApplication1";
            this.axSPApplication1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSPApplication1.OcxState")));
            this.axSPApplication1.Size = new System.Drawing.Size(1000, 570);
            this.axSPApplication1.TabIndex = 0;
            this.axSPApplication1.OnToolsClick += new AxiStylePDF._ISPApplicationEvents_OnToolsClickEventHandler(this.axSPApplication1_OnToolsClick);
            // 
            // EsignFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 660);
            this.Controls.Add(this.uiPanel1);
            this.Controls.Add(this.uiPanel2);
            this.Icon = QUANETIX.BT.App.Properties.Resources.Icon;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1920, 1040);
            this.MinimizeBox = false;
            this.Name = "EsignFrm";
            this.RectColor = System.Drawing.Color.FromArgb(236, 241, 251);
            this.ShowIcon = true;
            this.ShowInTaskbar = false;
            this.ShowRadius = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "签章页面";
            this.TitleForeColor = System.Drawing.Color.FromArgb(59, 59, 59);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EsignFrm_FormClosed);
            this.Load += new System.EventHandler(this.EsignFrm_Load);
            this.uiPanel2.ResumeLayout(false);
            this.uiPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axSPApplication1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
