/*
 * Drives a four-step page that takes a bid through project data, file upload, a page-index step
 * and a last step that builds and signs the output file. Before any move, the step control asks
 * stepControl_IndexChangeBefore. The back and next buttons call it directly. Going back is always
 * allowed, and going forward runs the checks of the earlier steps. stepControl_IndexChecked then
 * disposes the old page and docks the new one in panelControl. For the last step, BuildTbFile
 * copies attachments and configuration into a new temporary directory, watermarks the copy and
 * opens a dialog chosen by GlobalHelper.AuthTpye.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows.Forms;
using QUANETIX.BT.App.forms;
using QUANETIX.BT.App.Properties;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.BT.Licensing;
using QUANETIX.UI;
using Newtonsoft.Json;

namespace QUANETIX.BT.App.forms2
{
    public partial class InfoFrm : UIPage
    {
        private string _pbbfFilePath = string.Empty;   //评标办法索引路径
        private string _encryptTempDirectory = string.Empty;
        private readonly ConfData _confData = null;
        /// <summary>
        /// Static, so every InfoFrm shares it and each new instance overwrites it. It is the object
        /// whose attachment list _attachmentList holds.
        /// </summary>
        private static Configuration _configuration;
        /// <summary>
        /// This is the very list inside _configuration, not a copy. Entries added or changed
        /// through it end up in the configuration that CopyToEncryptTempDirectory serializes.
        /// </summary>
        private readonly List<Attachment> _attachmentList;
        /// <summary>
        /// Tree checked by CheckBidEva and written to _pbbfFilePath before the output file is
        /// built.
        /// </summary>
        FileDirectorys _pbbfEntity;

        /// <summary>
        /// Stays -1 until the step 3 page or a jump to step 4 assigns it.
        /// </summary>
        private int tbFilePageCount = -1;
        /// <summary>
        /// Static like _configuration. The catch below and BuildTbFile stop and start its backup
        /// timer, and BuildTbFile stores the stage form on it.
        /// </summary>
        private static MainFrm _mainFrm;

        public InfoFrm(ConfData confData, MainFrm mainFrm = null)
        {
            InitializeComponent();
            stepControl.StepForeColor = StyleHelper.FormTitleColor;
            // For multi-stage bids only the label of the last step changes; the step logic below
            // is the same.
            if (GlobalHelper.IsMultiStageBid) stepControl.Steps = new string[] { "项目信息", "上传投标文件", "评分办法索引", "签章" };
            this._confData = confData;
            _configuration = _confData?.Configuration;
            _attachmentList = _configuration?.Attachments?.AttachmentList;
            // confData must not be null here, as these lines read it without a null check.
            this._pbbfFilePath = _confData.PbbfFilePath;
            this._pbbfEntity = _confData.PbbfEntity;
            _mainFrm = mainFrm;
        }

        private void InfoFrm_Load(object sender, EventArgs e)
        {
            // Every load of the page starts at the first step.
            stepControl.StepIndex = 1;
        }

        /// <summary>
        /// Returns whether the move from currentStepIndex to targetStepIndex may happen; a target
        /// equal to the current step gives false. A forward jump runs the checks of every step it
        /// passes, so 1 to 3 runs both CheckProjectInfo and CheckTbFile. An exception from any
        /// check, including CheckTbFile, which reports by throwing, ends in the catch with an error
        /// dialog and a false result.
        /// </summary>
        public bool stepControl_IndexChangeBefore(object sender, EventArgs e, int currentStepIndex, int targetStepIndex)
        {
            bool valid = false;
            try
            {
                if (targetStepIndex < currentStepIndex)
                {
                    valid = true;
                }
                if (targetStepIndex > currentStepIndex)
                {
                    switch (targetStepIndex)
                    {
                        case 1:
                            {
                                valid = true;
                                break;
                            }
                        case 2:
                            {
                                if (CheckProjectInfo())
                                {
                                    valid = true;
                                }
                                break;
                            }
                        case 3:
                            {
                                if (CheckProjectInfo() && CheckTbFile())
                                {
                                    valid = true;
                                }
                                break;
                            }
                        case 4:
                            {
                                // Step 4 returns early rather than breaking, so nothing below runs
                                // when an earlier step fails.
                                if (!CheckProjectInfo() || !CheckTbFile())
                                {
                                    return false;
                                }
                                // A jump from step 1 or 2 first makes what step 3's page makes:
                                // the merged PDF from the current files and its page count.
                                if (currentStepIndex < 3)
                                {
                                    using (var form = new BidEvaFrm(_confData))
                                        tbFilePageCount = PDFHelperByITextSharp.GetPageCount(Path.Combine(_confData.FilePath, _attachmentList.Find(a => a.Token == form.MakeTbFile()).Value));
                                }
                                if (!CheckBidEva())
                                {
                                    return false;
                                }
                                // With EC_exe the move is allowed and step 4 shows its page. With
                                // other types the file is built and signed here in dialogs and
                                // valid stays false, so the index does not become 4.
                                if (GlobalHelper.AuthTpye == AuthTpyeEnum.EC_exe)
                                { 
                                    valid = true;
                                }
                                else
                                {
                                    BuildTbFile();
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Red);
                LogManager.Instance.Error($"StepIndexChangeBefore", ex?.ToString());
                // The temporary directory made by BuildTbFile is deleted and the field cleared, so
                // a retry starts with a new one.
                if (!string.IsNullOrWhiteSpace(_encryptTempDirectory)) FileHelper.DeleteDir(_encryptTempDirectory, true);
                _encryptTempDirectory = string.Empty;
                // The backups BuildTbFile paused go on.
                _mainFrm.timerBackup?.Start();
            }
            return valid;
        }

        /// <summary>
        /// Rebuilds panelControl for the current StepIndex. Each old page is disposed, with the PDF
        /// viewers of the upload and step 3 pages released first. The panel is then cleared and the
        /// page of the new step is docked. The buttons follow the step: back is off on step 1 and
        /// next is off on step 4.
        /// </summary>
        private void stepControl_IndexChecked(object sender, EventArgs e)
        {
            try
            {
                WaitHelper.Close();
                foreach (Control c in panelControl.Controls)
                {
                    if (c is BidEvaFrm)
                    {
                        BidEvaFrm bidEvaFrm = c as BidEvaFrm;
                        bidEvaFrm.pdfViewer1?.DocumentDispose();
                        bidEvaFrm.pdfViewer2?.Dispose();
                    }
                    if (c is UploadFrm)
                    {
                        UploadFrm uploadFrm = c as UploadFrm;
                        uploadFrm.pdfViewerControl1?.DocumentDispose();
                        uploadFrm.pdfViewer2?.Dispose();
                    }
                    c?.Dispose();
                }
                panelControl.Controls.Clear();
                switch (stepControl.StepIndex)
                {
                    case 1:
                        {
                            btnLast.Enabled = false;
                            btnNext.Enabled = true;
                            var form = new ProjectInfoFrm(_confData);
                            AddControl(form, stepControl.StepIndex);
                        }
                        break;
                    case 2:
                        {
                            // Before the upload page opens, the current values go to the database;
                            // a failure there is only logged and does not stop the step.
                            SaveOtherInfo();
                            btnLast.Enabled = true;
                            btnNext.Enabled = true;
                            var form = new UploadFrm(_confData);
                            AddControl(form, stepControl.StepIndex);
                        }
                        break;
                    case 3:
                        {
                            btnLast.Enabled = true;
                            btnNext.Enabled = true;
                            var form = new BidEvaFrm(_confData);
                            AddControl(form, stepControl.StepIndex);
                            // The page count comes from the step 3 page after it has loaded
                            // (or from the jump to step 4 past it), and CheckBidEva checks page
                            // ranges against it.
                            this.tbFilePageCount = form.tbFilePageCount;
                        }
                        break;
                    case 4:
                        {
                            btnLast.Enabled = true;
                            btnNext.Enabled = false;
                            // Only EC_exe gets a page on step 4; for other types the panel stays
                            // empty.
                            if (GlobalHelper.AuthTpye == AuthTpyeEnum.EC_exe)
                            {
                                var form = new CAShareForm(_confData, _mainFrm);
                                AddControl(form, stepControl.StepIndex);
                            }
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Red);
                LogManager.Instance.Error(ex?.ToString());
            }
        }

        /// <summary>
        /// Docks c to fill panelControl. Every step except 2 shows the wait message around the add
        /// and closes it afterwards.
        /// </summary>
        private void AddControl(Control c, int stepIndex)
        {
            if (stepIndex != 2) WaitHelper.Show("加载中，请稍候...");
            panelControl.Controls.Add(c);
            c.Dock = DockStyle.Fill;
            c.Show();
            if (stepIndex != 2) WaitHelper.Close();
        }

        /// <summary>
        /// Updates the bid_file_info row whose version equals GlobalHelper.ZbFileVersion with three
        /// values read from GlobalHelper. If no row has that version, nothing changes. Errors are
        /// logged at Info level and swallowed.
        /// </summary>
        private void SaveOtherInfo()
        {
            try
            {
                var parameters = new SQLiteParameter[]{
                new SQLiteParameter("@version",GlobalHelper.ZbFileVersion),
                new SQLiteParameter("@create_code",GlobalHelper.BidFileCreateCode),
                new SQLiteParameter("@bid_section_no",GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH")),
                new SQLiteParameter("@tbr_name",GlobalHelper.GetValueByToken("TB_PRJ_TBR"))
                };
                string sql = @"UPDATE bid_file_info SET 
                    create_code = @create_code,
                    bid_section_no = @bid_section_no,
                    tbr_name = @tbr_name
                    WHERE version = @version;";
                SQLiteHelper.ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Info("SaveOtherInfo异常:" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the step 4 build for types other than EC_exe. It pauses the backup timer and shows
        /// SingingFrm as a dialog. Only when IsOK is set does it prepare the file and open the
        /// type's dialog. On the normal path, including a declined SingingFrm, the timer restarts
        /// at the end. After a throw, the caller's catch restarts it and deletes the temporary
        /// directory.
        /// </summary>
        private void BuildTbFile()
        {
            _mainFrm.timerBackup?.Stop();
            var authTpye = GlobalHelper.AuthTpye;
            using var form = new SingingFrm();
            form.ShowDialog(this);
            if (form.IsOK)
            {
                WaitHelper.Show("正在打开中，请稍候...");
                // The raw upload must exist on disk even when the merged file is the one that gets
                // copied.
                var rawName = _attachmentList?.Where(m => m.Token == "投标文件PDF_raw")?.FirstOrDefault()?.Value;
                if (string.IsNullOrWhiteSpace(rawName))
                {
                    throw new Exception($"未导入投标文件！");
                }
                var filePath = Path.Combine(_confData.FilePath, rawName);
                if (!File.Exists(filePath))
                {
                    throw new Exception($"投标文件不存在！");
                }

                // A new GUID per build keeps each build's files apart. The path is kept in the
                // field so the caller's catch can delete it.
                _encryptTempDirectory = Path.Combine(PathHelper.AppTemporaryDir, Guid.NewGuid().ToString() + "_ToDoEncrypt");
                FileHelper.CreateDir(_encryptTempDirectory);
              
                if (!CopyToEncryptTempDirectory())
                {
                    throw new Exception($"唱标项或者评分办法索引保存失败！");
                }
                // The file under TbFileName here is the copy placed by CopyToEncryptTempDirectory.
                // The watermark call gets only this copy's path, not the source file's.
                var tbwjEncryptFile = Path.Combine(_encryptTempDirectory, GlobalHelper.TbFileName);
                // SetWaterMark returns a success flag and a message; on failure the message is
                // rethrown.
                var waterMarkResult = PDFHelperByITextSharp.SetWaterMark(tbwjEncryptFile, GlobalHelper.GetZbValueByToken("ZB_PRJ_XMMC"));
                if (!waterMarkResult.Item1) { throw new Exception(waterMarkResult.Item2); }
                UIForm bidForm = null;
                // Each auth type maps to its own dialog built from the same three arguments.
                // EC_exe never gets here, since the caller only calls BuildTbFile in the other
                // branch.
                switch (authTpye)
                {
                    case AuthTpyeEnum.Ahca:
                        bidForm = new PdfViewFrm(tbwjEncryptFile, _encryptTempDirectory, _confData);
                        break;
                    case AuthTpyeEnum.Eqianbao:
                        bidForm = new EsignFrm(tbwjEncryptFile, _encryptTempDirectory, _confData);
                        break;
                    case AuthTpyeEnum.Axb:
                        bidForm = new AxbFrm(tbwjEncryptFile, _encryptTempDirectory, _confData);
                        break;
                    case AuthTpyeEnum.Sasd:
                        bidForm = new SasdFrm(tbwjEncryptFile, _encryptTempDirectory, _confData);
                        break;
                }
                bidForm.WindowState = FormWindowState.Maximized;
                bidForm.TopLevel = true;
                WaitHelper.Close();
                if (bidForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Only multi-stage bids get the stage form and the success message after an
                    // OK. For other bids an OK ends the build with no further message.
                    if (GlobalHelper.IsMultiStageBid)
                    {
                        _mainFrm._stageForm = new StageForm(_mainFrm, _confData.FilePath);
                        _mainFrm._stageForm.ShowDialog(this);
                        if (_mainFrm._stageForm.DialogResult == DialogResult.OK)
                        {
                            UIMessageDialog.ShowInfoDialog(this, "投标文件生成成功！\n请先使用投标文件查看工具打开文件进行确认，\n确认后请及时登录示例电子交易平台递交已加密的电子投标文件！", Style);
                        }
                    }
                }
                // Whatever the dialog result, the form is disposed and the main window is
                // activated.
                bidForm?.Dispose();
                _mainFrm.Activate();
            }
            form.Dispose();
            _mainFrm.timerBackup?.Start();
        }

        /// <summary>
        /// 检查唱标信息
        /// </summary>
        /// <returns></returns>
        public bool CheckProjectInfo()
        {
            // Collects every problem before showing any, so one CheckFrm lists all missing or bad
            // items at once.
            var checkList = new List<CheckData>();
            var nullMessage = "必填项，当前值为空";
            foreach (var tb in GlobalHelper.TbItems)
            {
                var val = tb?.Value;
                if (tb.Required == "1" && val.IsNull())
                {
                    checkList.Add(new CheckData { ProjectName = "项目信息", Name = tb.Text, Type = nullMessage });
                }
                else if (val.IsNull())
                {
                    // An item that is not required may stay empty.
                    continue;
                }
                else if (tb.Kind == "number")
                {
                    // A comma is rejected outright even though float.TryParse accepts thousand
                    // separators. For example, "1,000" fails, while "1000.5" and "1e3" pass.
                    //数字类型不应超过15位
                    var numMaxLength = 15;
                    bool isNumber = !val.Contains(",") && float.TryParse(val, out _);
                    // Length counts every character, sign and dot included. For example,
                    // "1234567890123456" parses but has 16 characters, so only the length message
                    // is added, while "12a" adds only the digits message.
                    if (isNumber && val.Length <= numMaxLength)
                    {
                        continue;
                    }
                    if (!isNumber)
                        checkList.Add(new CheckData { ProjectName = "项目信息", Name = tb.Text, Type = "只允许输入数字" });
                    // This is reached by a number that is none, and by one over the limit.
                    if (val.Length > numMaxLength)
                    {
                        checkList.Add(new CheckData { ProjectName = "项目信息", Name = tb.Text, Type = $"不可超过{numMaxLength}位" });
                    }
                }
                else if (tb.Kind == "string")
                {
                    // For example, a 2001-character value adds the message and a 2000-character
                    // one passes.
                    var stringMaxLength = 2000;
                    if (val.Length > stringMaxLength)
                    {
                        checkList.Add(new CheckData { ProjectName = "项目信息", Name = tb.Text, Type = $"不可超过{stringMaxLength}字符" });
                    }
                }
            }
            // A 唱标附件 entry in the configuration makes its file required. Without such an entry,
            // nothing is checked here.
            var changbiaoFileAttachment = _attachmentList?.Find(m => m.Token == "唱标附件");
            if (changbiaoFileAttachment != null)
            {
                if (string.IsNullOrWhiteSpace(changbiaoFileAttachment.Value) || !File.Exists(Path.Combine(_confData.FilePath, changbiaoFileAttachment.Value)))
                {
                    checkList.Add(new CheckData { ProjectName = "项目信息", Name = changbiaoFileAttachment.Token, Type = changbiaoFileAttachment.Tips });
                }
            }
            if (checkList.Count == 0)
            {
                // The XML check runs only after the item checks pass. Its failure shows one
                // general error dialog instead of the CheckFrm list.
                var configXml = XmlHelper.Serializer(_configuration); //校验配置文件
                var vData = XmlValidator.ValidateXml(configXml);
                if (!vData.Item1)
                {
                    UIMessageDialog.ShowErrorDialog(this, "校验失败，请检查唱标项内容", UIStyle.Red);
                    return false;
                }
                return true;
            }

            var checkFrm = new CheckFrm(checkList);
            checkFrm.Owner = this;
            checkFrm.ShowDialog();
            checkFrm.Dispose();
            return false;
        }

        /// <summary>
        /// 检查投标文件及配套文件
        /// </summary>
        /// <returns></returns>
        public bool CheckTbFile()
        {
            // Unlike the other checks, this one reports by throwing; the caller's catch shows the
            // message and refuses the move. The project-manager file and the bill file are
            // required only when the matching GlobalHelper flag is set.
            var tbFileName = _attachmentList?.Where(m => m.Token == "投标文件PDF_raw")?.FirstOrDefault()?.Value;
            if (string.IsNullOrWhiteSpace(tbFileName) || !File.Exists(Path.Combine(_confData.FilePath, tbFileName)))
            {
                throw new Exception($"未导入投标文件！");
            }

            if (GlobalHelper.IsExistPMInfo)
            {
                var pmInfoFile = _attachmentList?.Find(m => m.Token == "项目经理信息")?.Value;
                if (string.IsNullOrWhiteSpace(pmInfoFile) || !File.Exists(Path.Combine(_confData.FilePath, pmInfoFile)))
                {
                    throw new Exception($"未导入项目经理信息！");
                }
            }

            if (GlobalHelper.IsExistBill)
            {
                var yjbjFile = _attachmentList?.Where(m => m.Token == "已标价工程量清单PDF")?.FirstOrDefault()?.Value;
                if (string.IsNullOrWhiteSpace(yjbjFile) || !File.Exists(Path.Combine(_confData.FilePath, yjbjFile)))
                {
                    throw new Exception($"未导入投标报价！");
                }
            }
            return true;
        }

        /// <summary>
        /// 检查评标办法索引
        /// </summary>
        /// <returns></returns>
        public bool CheckBidEva()
        {
            // Any problem found gives false, even if the user confirms CheckFrm; IsOK only adds a
            // tip.
            var checkList = new List<CheckData>();
            const string projectName = "评标办法索引";
            foreach (var item in _pbbfEntity?.DirectoryList)
            {
                // For each directory, only the first entry of NodesList is checked.
                foreach (var childItem in item?.NodesList.FirstOrDefault()?.NodeList)
                {
                    // Every directory except 投标文件格式 and 其他 needs an ID. The break skips the rest
                    // of that directory's children after the first missing ID, so their page
                    // ranges go unchecked too.
                    if (item.Text != "投标文件格式" && item.Text != "其他")
                    {
                        if (string.IsNullOrWhiteSpace(childItem.ID))
                        {
                            checkList.Add(new CheckData { ProjectName = projectName, Name = $"{item.Text}-{childItem.Text}", Type = $"id不存在，请重新导入.zbwj文件进行制作!" });
                            break;
                        }
                    }
                    // Ranges are checked against tbFilePageCount, so they depend on the step 3
                    // page or the step 4 jump having set it.
                    var pageIndexResult = CommonBusiness.CheckPageIndex(childItem.NoPageIndex, childItem.StartPage, childItem.EndPage, tbFilePageCount);
                    if (!pageIndexResult.Item1)
                    {
                        checkList.Add(new CheckData { ProjectName = projectName, Name = $"{item.Text}-{childItem.Text}", Type = pageIndexResult.Item2 });
                    }
                }
            }
            if (checkList.Count == 0)
            {
                return true;
            }
            var checkFrm = new CheckFrm(checkList);
            checkFrm.Owner = this;
            checkFrm.ShowDialog();
            if (checkFrm.IsOK)
            {
                UIMessageTip.Show("请输入正确的页码索引！");
            }
            checkFrm.Dispose();
            return false;
        }

        /// <summary>
        /// 将投标文件加密文件转移到临时目录中
        /// </summary>
        public bool CopyToEncryptTempDirectory()
        {
            // Points the 投标文件PDF attachment at TbFileName, adding the entry if it is missing.
            // Because _attachmentList is the configuration's own list, this change is part of the
            // configuration file written at the end.
            var tbwjEncryptName = GlobalHelper.TbFileName;
            var tbPdfAttachment = _attachmentList.Where(a => a.Token == "投标文件PDF").FirstOrDefault();
            if (tbPdfAttachment == null)
            {
                _attachmentList.Add(new Attachment { DisplayName = "TzbAttachment", Value = tbwjEncryptName, Token = "投标文件PDF" });
            }
            else
            {
                tbPdfAttachment.Value = tbwjEncryptName;
            }
            // The tree is saved first; if that fails, nothing is copied and false is returned.
            if (!XmlHelper.SerializerFile<FileDirectorys>(_pbbfEntity, _pbbfFilePath))
            {
                return false;
            }
            // 投标文件PDF is skipped because its file under TbFileName comes from the raw or merged
            // copy below. Empty names and files missing on disk are passed over without an error.
            foreach (var tb in _attachmentList.Where(a => a.Token != "投标文件PDF" && a.Token != "已标价工程量清单PDF"))
            {
                var fileName = tb?.Value;
                if (string.IsNullOrWhiteSpace(fileName)) continue;

                var filePath = Path.Combine(_confData.FilePath, fileName);
                if (!File.Exists(filePath)) continue;

                // The raw and the merged file both land under TbFileName, and the flags pick which
                // one. With no bill and no project-manager info the raw upload is used, otherwise
                // the merged one. For example, with IsExistBill true the raw file is skipped and
                // the merged file is copied.
                if (tb.Token == "投标文件PDF_raw")
                {
                    if (!GlobalHelper.IsExistBill && !GlobalHelper.IsExistPMInfo)
                    {
                        File.Copy(filePath, Path.Combine(_encryptTempDirectory, tbwjEncryptName), true);
                    }
                }
                else if (tb.Token == "投标文件PDF_merge")
                {
                    if (GlobalHelper.IsExistBill || GlobalHelper.IsExistPMInfo)
                    {
                        File.Copy(filePath, Path.Combine(_encryptTempDirectory, tbwjEncryptName), true);
                    }
                }
                else
                {
                    File.Copy(filePath, Path.Combine(_encryptTempDirectory, fileName), true);
                }
                // The 唱标附件 entry also carries a second file name in MBName, which is copied
                // alongside when that file exists.
                if (tb.Token == "唱标附件")
                {
                    var pdfFileName = tb.MBName;
                    if (!string.IsNullOrWhiteSpace(pdfFileName) && File.Exists(Path.Combine(_confData.FilePath, pdfFileName)))
                    {
                        File.Copy(Path.Combine(_confData.FilePath, pdfFileName), Path.Combine(_encryptTempDirectory, pdfFileName), true);
                    }
                }
            }
            // Saved after the attachment loop so the updated 投标文件PDF entry is written. The saved
            // file is then copied under ConfigurationFileName next to the other files.
            var configurationFilePath = _confData.ConfigurationFilePath;
            if (!XmlHelper.SerializerFile(_configuration, configurationFilePath))
            {
                return false;
            }
            File.Copy(configurationFilePath, Path.Combine(_encryptTempDirectory, GlobalHelper.ConfigurationFileName), true);
            return true;
        }

        /// <summary>
        /// Both buttons run the same check as the step control, with null sender and args, and set
        /// StepIndex only when it passes. Next from step 3 may build and sign the file yet stay on
        /// step 3.
        /// </summary>
        private void btnLast_Click(object sender, EventArgs e)
        {
            var currentStepIndex = stepControl.StepIndex;
            var targetStepIndex = currentStepIndex - 1;
            var valid = stepControl_IndexChangeBefore(null, null, currentStepIndex, targetStepIndex);
            if (valid)
            {
                stepControl.StepIndex = targetStepIndex;
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            var currentStepIndex = stepControl.StepIndex;
            var targetStepIndex = currentStepIndex + 1;
            var valid = stepControl_IndexChangeBefore(null, null, currentStepIndex, targetStepIndex);
            if (valid)
            {
                stepControl.StepIndex = targetStepIndex;
            }
        }
    }
}
