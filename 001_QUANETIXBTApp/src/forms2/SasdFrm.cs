/*
 * Shows a PDF in an ActiveX signing viewer so the user can stamp it, and on confirm packs the
 * stamped PDF into an encrypted bid file. The constructor stores the PDF path, the encryption
 * folder and confData. Load opens the PDF in the viewer. The OK handler checks for a seal
 * certificate unless abFlag is set, copies the PDF into confData.FilePath, encrypts that folder
 * into a temporary file named from a token value, and hands the result to
 * CommonService.SaveTbFile. Closing the form deletes the encryption folder.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms2
{
    public class SasdFrm : UIForm
    {
        /// <summary>
        /// ConfData对象
        /// </summary>
        ConfData _confData;
        /// <summary>
        /// This form's PDF and encryption folder; its FormClosed resets them.
        /// </summary>
        private string _pdfPath = string.Empty;
        private string _encryptTempDirectory = string.Empty;
        /// <summary>
        /// True only for a multi-stage bid whose PbbfEntity.MethodType is "1"; it hides the
        /// stamping toolbar buttons and skips the seal certificate check on OK.
        /// </summary>
        private readonly bool abFlag;
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// 加载组件
        /// </summary>
        /// <param name="pdfPath">PDF文件路径</param>
        /// <param name="encryptTempDirectory">加密上传文件夹</param>
        /// <param name="confData">ConfData对象</param>
        public SasdFrm(string pdfPath, string encryptTempDirectory = "", ConfData confData = null)
        {
            RectColor = StyleHelper.FormTitleColor;
            // Built before InitializeComponent so the error below can name the installer under the
            // app's plugins folder.
            string installerPath = System.IO.Path.Combine(Const.AppDir, "plugins", "TrustReader.exe");
            string msgError = $"签章驱动加载失败！\n请安装：\n{installerPath}";
            // If the viewer cannot be created, the COM or file error is only logged, and the
            // caller gets a plain Exception carrying the install message.
            try
            {
                InitializeComponent();
            }
            catch (COMException ex)
            {
                LogManager.Instance.Error("SasdFrm", ex?.ToString());
                throw new Exception(msgError);
            }
            catch (FileNotFoundException ex)
            {
                LogManager.Instance.Error("SasdFrm", ex?.ToString());
                throw new Exception(msgError);
            }

            // The OK and Cancel buttons sit on uiPanel2, so without both an encryption folder and
            // confData the form only shows the PDF.
            if (!string.IsNullOrWhiteSpace(encryptTempDirectory) && confData != null)
            {
                uiPanel2.Visible = true;
            }

            _pdfPath = pdfPath;
            _encryptTempDirectory = encryptTempDirectory;
            _confData = confData;
            this.abFlag = GlobalHelper.IsMultiStageBid && confData?.PbbfEntity?.MethodType == "1";
        }
        #region Load
        /// <summary>
        /// 加载方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SasdFrm_Load(object sender, EventArgs e)
        {
            //隐藏按钮
            axTrustStmapPdf1.ShowToolbarBtn("Print-OpenFile-SaveAs-LeftRotate-RightRotate", 0);
            // Clears any document already in the control before opening this form's PDF.
            axTrustStmapPdf1.CloseFile();
            int openFlag = axTrustStmapPdf1.OpenFileEx(_pdfPath, 0);
            // A nonzero result means the open failed; the form stays open with an empty viewer,
            // and the abFlag toolbar change is skipped.
            if (openFlag != 0)
            {
                UIMessageDialog.ShowInfoDialog(this, "打开失败！", UIStyle.Gray);
                return;
            }

            // Runs on the control's own thread, the form's. The toolbar change below waits for it
            // to finish.
            axTrustStmapPdf1.ExitStamp();

            if (this.abFlag)
            {
                // Hides the stamping tools, so with abFlag the PDF cannot be stamped here.
                axTrustStmapPdf1.ShowToolbarBtn("SetStamp-ExeStamp-MorStamp-ExitStamp-ToolMenu", 0);
            }
        }
        #endregion

        #region 按钮事件
        private void uiButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 签章确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButtonOk_Click(object sender, EventArgs e)
        {
            // Blocks a second click while the work runs; finally re-enables it on every path,
            // including early returns.
            uiButtonOk.Enabled = false;
            string encryptFilePath = string.Empty;
            string plainFilePath = string.Empty;
            Tuple<bool, List<string>> encryptResult = new Tuple<bool, List<string>>(false, new List<string>());
            try
            {
                //投标文件签章
                WaitHelper.Show("正在压缩和加密中，请稍候...");
                // Only when abFlag is false must the PDF carry a seal with a readable certificate
                // number before it is packed.
                if (!this.abFlag)
                {
                    // With zero signatures certNo stays empty and the "no seal" dialog below ends
                    // the handler.
                    int docSignNumber = axTrustStmapPdf1.GetDocSignNumber();
                    Console.WriteLine("获取签名个数:" + docSignNumber.ToString());
                    string certNo = string.Empty;
                    //使用了签名
                    if (docSignNumber > 0)
                    {
                        string signInfo = axTrustStmapPdf1.GetSignatureInfo("");
                        SignatureInfo signatureInfo = JsonConvert.DeserializeObject<SignatureInfo>(signInfo);
                        // Goes on only when the JSON parsed, ResCode is 0 and the list of verified
                        // signatures is not empty.
                        if (signatureInfo != null && signatureInfo.ResCode == 0 && signatureInfo?.listVerify.Count != 0)
                        {
                            // Takes the first signature whose certificate yields a number; entries
                            // without CertInfo give null rawData and thus an empty result.
                            foreach (VerifyInfo item in signatureInfo.listVerify)
                            {
                                string rawData = item?.CertInfo?.RawData;
                                certNo = ParseCertificate(rawData);
                                if (!string.IsNullOrWhiteSpace(certNo))
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (string.IsNullOrWhiteSpace(certNo))
                    {
                        // The early return skips the catch blocks, so the wait dialog has to be
                        // closed here.
                        WaitHelper.Close();
                        UIMessageDialog.ShowInfoDialog(this, "未检测到公章！", this.Style);
                        return;
                    }
                }

                LogManager.Instance.Warn($"Sasd签章校验成功,{GlobalHelper.TbFileName}");
                // Overwrites any copy of the same name, so the folder that is encrypted next holds
                // the stamped PDF.
                File.Copy(_pdfPath, System.IO.Path.Combine(_confData.FilePath, GlobalHelper.TbFileName), true);

                // The token value names both outputs; for "A01" they are "A01.JMTBWJ" and
                // "A01.WJMTBWJ" in the temp copy folder.
                string bdh = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");
                string encryptFileName = $"{bdh}.JMTBWJ";
                string plainFileName = $"{bdh}.WJMTBWJ";

                encryptFilePath = Path.Combine(PathHelper.AppTempCopeDir, encryptFileName);
                plainFilePath = Path.Combine(PathHelper.AppTempCopeDir, plainFileName);

                LogManager.Instance.Info("---------------------已加密的投标文件 生成开始---------------------");
                encryptResult = AhCaService.EncryptFiles(this, _confData.FilePath, AuthTpyeEnum.Sasd, _encryptTempDirectory, encryptFilePath, new Signs(), false);
                LogManager.Instance.Info("---------------------已加密的投标文件 生成结束---------------------");
                // On failure the form stays open, and finally removes the temp files.
                if (!encryptResult.Item1/*加密失败*/)
                    return;

                CommonService.SaveTbFile(this, AuthTpyeEnum.Sasd, _confData, bdh, encryptFileName, encryptFilePath, plainFileName, plainFilePath, encryptResult);
                // SaveTbFile has returned by now, so the finally block can delete the temp files
                // it was given.
                this.Close();
            }
            catch (OutOfMemoryException ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, "内存溢出", UIStyle.Red);
                LogManager.Instance.Info(ex.ToString());
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Red);
                LogManager.Instance.Info(ex.ToString());
            }
            finally
            {
                // Runs on every path; the paths are still empty if the handler stopped before they
                // were set.
                FileHelper.DeleteFile(encryptFilePath);
                FileHelper.DeleteFile(plainFilePath);
                // Lets pending window messages run before the button is enabled again.
                Application.DoEvents();
                uiButtonOk.Enabled = true;
            }
        }
        #endregion

        #region 组件
        /// <summary>
        /// 解析证书
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static string ParseCertificate(string rawData)
        {
            string certNo = string.Empty;
            if (string.IsNullOrWhiteSpace(rawData))
            {
                return certNo;
            }
            // The text's UTF-8 bytes go to X509Certificate2, so rawData must be text that
            // constructor accepts; anything else throws, and the OK handler's catch shows the
            // message.
            byte[] certData = Encoding.UTF8.GetBytes(rawData);
            X509Certificate2 certificate = new X509Certificate2(certData);

            // 获取证书的扩展信息  
            X509ExtensionCollection extensions = certificate.Extensions;

            // 遍历扩展信息  
            foreach (X509Extension extension in extensions)
            {
                string extensionName = extension.Oid.Value;
                Console.WriteLine("1:" + extensionName);
                // Only these two extension OIDs are read; all other extensions are skipped.
                if (extensionName == "1.2.86.11.7.3" || extensionName == "1.2.86.11.7.7550243.1")
                {
                    string u = Encoding.UTF8.GetString(extension.RawData);
                    for (int i = 0; i < u.Length; i++)
                    {
                        string ss = u.Substring(i, 1);
                        if (Regex.IsMatch(ss, "^[a-zA-Z0-9]", RegexOptions.IgnoreCase))
                        {
                            certNo = u.Substring(i);
                            break;
                        }
                    }
                }
                // Stops at the first matching extension that yields a number; otherwise the loop
                // goes on to the next extension.
                if (!string.IsNullOrWhiteSpace(certNo))
                {
                    break;
                }
            }

            // Empty when rawData is blank or no extension gave a number, which the OK handler
            // treats as "no seal".
            return certNo;
        }
        #endregion

        #region  释放组件内存
        /// <summary>
        /// 程序关闭时.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FormClosedEventArgs"/> instance containing the event data.</param>
        private void SasdFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Deletes the encryption folder with its contents whether the form was confirmed or
            // cancelled.
            if (StringExtend.IsNotNull(_encryptTempDirectory))
            {
                FileHelper.DeleteDir(_encryptTempDirectory, true);
            }
            _encryptTempDirectory = string.Empty;
            _pdfPath = string.Empty;
        }
        /// <summary>
        /// 释放组件内存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearMemory(System.Object sender, System.EventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // 这将至少使在除了"任务管理器"之外的所有指标中的工作设置看起来都很合理
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Bottom bar with OK and Cancel, hidden until the constructor shows it.
        /// </summary>
        private UIPanel uiPanel2;
        private UIButton uiButtonCancel;
        private UIButton uiButtonOk;
        private UIPanel uiPanel1;
        /// <summary>
        /// The signing PDF viewer, filling uiPanel1.
        /// </summary>
        private AxTrustStmapPdfLib.AxTrustStmapPdf axTrustStmapPdf1;
        #endregion
        /// <summary>
        /// Builds the panels, the buttons and the viewer, and wires Load, FormClosed and both
        /// button clicks. A failure to create the viewer is caught in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SasdFrm));
            this.uiPanel2 = new QUANETIX.UI.UIPanel();
            this.uiButtonCancel = new QUANETIX.UI.UIButton();
            this.uiButtonOk = new QUANETIX.UI.UIButton();
            this.uiPanel1 = new QUANETIX.UI.UIPanel();
            this.axTrustStmapPdf1 = new AxTrustStmapPdfLib.AxTrustStmapPdf();
            ((System.ComponentModel.ISupportInitialize)(this.axTrustStmapPdf1)).BeginInit();
            this.uiPanel2.SuspendLayout();
            this.uiPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiPanel2
            // 
            this.uiPanel2.Controls.Add(this.uiButtonCancel);
            this.uiPanel2.Controls.Add(this.uiButtonOk);
            this.uiPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uiPanel2.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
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
            this.uiPanel2.Visible = false;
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
            this.uiPanel1.Controls.Add(this.axTrustStmapPdf1);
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
            // axTrustStmapPdf1
            // 
            this.axTrustStmapPdf1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axTrustStmapPdf1.Enabled = true;
            this.axTrustStmapPdf1.Location = new System.Drawing.Point(0, 0);
            this.axTrustStmapPdf1.Name = "axTrustStmapPdf1";
            this.axTrustStmapPdf1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axTrustStmapPdf1.OcxState")));
            this.axTrustStmapPdf1.Size = new System.Drawing.Size(1000, 570);
            this.axTrustStmapPdf1.TabIndex = 0;
            // 
            // SasdFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 660);
            this.Controls.Add(this.uiPanel1);
            this.Controls.Add(this.uiPanel2);
            this.Icon = global::QUANETIX.BT.App.Properties.Resources.Icon;
            this.MaximizeBox = true;
            this.MaximumSize = new System.Drawing.Size(1920, 1040);
            this.MinimizeBox = true;
            this.Name = "SasdFrm";
            this.ShowIcon = true;
            this.ShowInTaskbar = true;
            this.ShowDragStretch = true;
            this.ShowRadius = false;
            this.ShowShadow = true;
            this.ShowRect = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.StyleCustomMode = true;
            this.Text = "签章页面";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SasdFrm_FormClosed);
            this.Load += new System.EventHandler(this.SasdFrm_Load);
            this.uiPanel2.ResumeLayout(false);
            this.uiPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axTrustStmapPdf1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
