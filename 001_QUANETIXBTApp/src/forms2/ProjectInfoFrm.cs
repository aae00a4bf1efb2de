/*
 * Builds a page of summary fields from a loaded configuration. The constructor stores the
 * configuration, its attachment list and a directory path in static fields. The Load handler then
 * fills two title panels: a read-only one from the items of the summary title with token "zb", and
 * an editable one from the "tb" title. Before the editable panel is built, a bidder name is taken
 * from whichever login source GlobalHelper.AuthTpye selects and written into the TB_PRJ_TBR item.
 * Text changes are cleaned, length-limited and pushed through GlobalHelper.UpdateTbItemsByToken,
 * and the optional 唱标附件 row copies files into and out of the stored directory.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace QUANETIX.BT.App.forms2
{
    public partial class ProjectInfoFrm : UIPage
    {
        /// <summary>
        /// Static, so all instances share these fields and each constructor call replaces what
        /// earlier pages' handlers read.
        /// </summary>
        public static Configuration _configuration;

        private static List<Attachment> _attachmentList;

        /// <summary>
        /// Directory that attachment uploads, downloads, templates and deletions are resolved
        /// against with Path.Combine.
        /// </summary>
        private static string _filePath = string.Empty;

        /// <summary>
        /// Set by AddAttachmentControl and read later by AttachmentHandle to decide whether uploads
        /// must be Excel files and whether the template download does anything.
        /// </summary>
        private static bool isExistTemplate = false;

        private readonly ToolTip toolTip1;

        public ProjectInfoFrm(ConfData confData)
        {
            // 控件初始化
            InitializeComponent();

            // confData may be null here; each of the three fields then becomes null.
            _configuration = confData?.Configuration;
            _attachmentList = _configuration?.Attachments?.AttachmentList;
            _filePath = confData?.FilePath;

            toolTip1 = new ToolTip();
        }

        private void ProjectInfoFrm_Load(object sender, EventArgs e)
        {
            List<SummaryTitle> summarys = _configuration.Summarys.SummaryTitleList;

            // Only the first entry of the zb title's SummaryItemList is used; its nested
            // SummaryItemList becomes the shared GlobalHelper.ZbItems.
            SummaryTitle zb = summarys.Where(m => m.Token == "zb").FirstOrDefault();
            GlobalHelper.ZbItems = zb?.SummaryItemList[0]?.SummaryItemList;

            // Each item gets 50 pixels of panel height; for example, 6 items give a 300-pixel
            // panel.
            zbPanel.Height = GlobalHelper.ZbItems.Count * 50;
            zbPanel.Controls.Clear();
            // Rows docked Top stack with the last-added one at the top, so adding in reverse order
            // shows the items in their list order.
            foreach (var item in GlobalHelper.ZbItems.ToArray().Reverse())
            {
                // The zb items are forced read-only and not required whatever the configuration
                // says. This happens before AddEditControl, so their tooltips omit the tips line.
                item.IsReadOnly = "1";
                item.Required = "0";
                zbPanel.Controls.Add(AddEditControl(item));
            }

            SummaryTitle tb = summarys.Where(m => m.Token == "tb").FirstOrDefault();
            GlobalHelper.TbItems = tb.SummaryItemList[0]?.SummaryItemList;

            #region 自动填入投标人名称

            try
            {
                var tbrmc = string.Empty;
                // Picks the bidder name source by login type; an unlisted type leaves tbrmc empty,
                // and that empty string is still written to TB_PRJ_TBR.
                switch (GlobalHelper.AuthTpye)
                {
                    case AuthTpyeEnum.Ahca:
                        {
                            tbrmc = AhCaService.GetCertificateName();
                        }
                        break;
                    case AuthTpyeEnum.Eqianbao:
                        {
                            tbrmc = GlobalHelper.QueryLoginTaskData?.orgName;
                        }
                        break;
                    case AuthTpyeEnum.Axb:
                        {
                            tbrmc = GlobalHelper.QueryLoginData4Axb?.entName;
                        }
                        break;
                    case AuthTpyeEnum.Sasd:
                        {
                            tbrmc = GlobalHelper.QueryLoginTaskData4ASasd?.companyName;
                        }
                        break;
                    case AuthTpyeEnum.EC_exe:
                        {
                            tbrmc = GlobalHelper.QueryLoginData4CaShare?.orgName;
                        }
                        break;
                }

                GlobalHelper.UpdateTbItemsByToken("TB_PRJ_TBR", tbrmc);
            }
            catch (Exception ex)
            {
                // A failure here, including from the certificate call, is only logged, so the page
                // still loads with TB_PRJ_TBR as it was.
                LogManager.Instance.Error($"获取投标人名称失败：{ex}");
            }

            #endregion

            tbPanel.Controls.Clear();
            // 50 pixels per item plus 20; for example, 8 items give 420.
            tbPanel.Height = GlobalHelper.TbItems.Count * 50 + 20;
            // The attachment row is added before the fields, so with the reverse order below it
            // ends up under all the tb fields.
            Attachment cbfjAttachment = _attachmentList?.Find(m => m.Token == "唱标附件");
            if (cbfjAttachment != null)
            {
                // Makes room for the 45-pixel attachment row.
                tbPanel.Height += 70;
                // The attachment is wrapped in a SummaryItem so the row can show its token, value
                // and tips like a field.
                SummaryItem cbfj = new SummaryItem() { Text = cbfjAttachment.Token, Token = cbfjAttachment.Token, Value = cbfjAttachment.Value, Tips = cbfjAttachment.Tips };
                tbPanel.Controls.Add(AddAttachmentControl(cbfj, cbfjAttachment));
            }

            foreach (var item in GlobalHelper.TbItems.ToArray().Reverse())
            {
                item.IsReadOnly = "0";
                // The bidder name field is locked only when it holds a non-blank name, for example
                // after the lookup above filled it; a blank one stays editable.
                if (item.Token == "TB_PRJ_TBR" && !string.IsNullOrWhiteSpace(item.Value))
                {
                    item.IsReadOnly = "1";
                }

                tbPanel.Controls.Add(AddEditControl(item));
            }
        }

        /// <summary>
        /// Builds one field row and wires it to this page. Every row reports text changes to
        /// TextChangedEvent, and the label tooltip shows the item text plus its tips only for
        /// editable rows.
        /// </summary>
        private EditControl AddEditControl(SummaryItem item)
        {
            EditControl editControl = new EditControl(item);
            editControl.Dock = DockStyle.Top;
            editControl.Height = 25;

            editControl.TextChangedEvent += TextChangedEvent;

            // Compared case-sensitively here, while TextChangedEvent trims and lowercases the
            // kind, so a Kind of "Number" gets the 15-character limit but not the key filter.
            if (item.Kind == "number")
            {
                editControl.uiTextBox.KeyPress += uiTextBox_KeyPress;
            }

            string toolTipContent = item.Text;

            if (item.IsReadOnly == "0")
            {
                toolTipContent += $"\n说明：{item.Tips}";
            }

            toolTip1.SetToolTip(editControl.uISymbolLabel, toolTipContent);

            return editControl;
        }

        private AttachmentControl AddAttachmentControl(SummaryItem item, Attachment cbfjAttachment)
        {
            // True only when the attachment names a template and that file exists in the stored
            // directory; the result is kept in the static field for AttachmentHandle.
            isExistTemplate = !string.IsNullOrWhiteSpace(cbfjAttachment.MBName) && File.Exists(Path.Combine(_filePath, cbfjAttachment.MBName));

            AttachmentControl control = new AttachmentControl(item, cbfjAttachment, isExistTemplate);

            control.Dock = DockStyle.Top;
            control.Height = 45;

            control.AttachmentHandle += AttachmentHandle;

            return control;
        }

        private void TBBJEnter(object sender, EventArgs e)
        {
            var msg = "投标报价不可手动填写，导入工程量投标报价后自动回显";
            UIMessageTip.Show(msg);
        }

        private void uiTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits, backspace and '.' get through. Pasted text does not raise
            // KeyPress, so the length limit in TextChangedEvent still applies to it.
            if ((char.IsDigit(e.KeyChar) || e.KeyChar == (char)Keys.Back) || e.KeyChar == '.')
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void TextChangedEvent(object sender, EventArgs e)
        {
            // 黏贴可以带入TAB或回车，需要进行过滤
            EditControl editControl = (EditControl)sender;
            UITextBox uITextBox = editControl.uiTextBox;
            string key = uITextBox.Name;
            string value = uITextBox.Text;

            // [^\S ] matches any whitespace other than a plain space, so a pasted "12\t34" becomes
            // "12 34".
            value = Regex.Replace(value, @"[^\S ]", " ");

            // The text box carries its SummaryItem in Tag; the limits below compare its trimmed,
            // lowercased Kind.
            var tag = uITextBox.Tag as SummaryItem;

            string kind = tag.Kind.Trim().ToLower();

            // For example, pasting 20 digits into a number field cuts them to the first 15 and
            // puts the caret after them.
            int maxLength_number = 15;
            if (kind == "number" && value.Length > maxLength_number)
            {
                UIMessageTip.ShowError($"【{tag.Text}】不可超过{maxLength_number}位");
                uITextBox.Text = value.Substring(0, maxLength_number);
                // 调整焦点
                uITextBox.SelectionStart = maxLength_number;
            }

            int maxLength_string = 2000;
            if (kind == "string" && value.Length > maxLength_string)
            {
                UIMessageTip.ShowError($"【{tag.Text}】不可超过{maxLength_string}字符");
                uITextBox.Text = value.Substring(0, maxLength_string);
                // 调整焦点
                uITextBox.SelectionStart = maxLength_string;
            }

            // The value is read back from the box, so the stored value is the truncated text when
            // a limit was hit; its tabs and line breaks are stored as spaces too.
            value = Regex.Replace(uITextBox.Text, @"[^\S ]", " ");

            // The text box Name serves as the token for the update; zb rows are wired to this same
            // handler.
            GlobalHelper.UpdateTbItemsByToken(key, value);
        }

        /// <summary>
        /// Dispatches the attachment row's actions. filePath is the source file for UPLOAD and the
        /// destination for DOWNLOAD and DOWNLOAD_TEMPLATE, while PREVIEW and DEL use the stored
        /// Value.
        /// </summary>
        private void AttachmentHandle(object sender, EventArgs e, AttachmentEventEnum eventType, string filePath)
        {
            try
            {
                AttachmentControl control = (AttachmentControl)sender;

                // Looked up by token in the shared list rather than taken from the control.
                Attachment cbfjAttachment = _attachmentList?.Find(m => m.Token == "唱标附件");

                switch (eventType)
                {
                    case AttachmentEventEnum.UPLOAD:
                        {
                            #region 上传

                            string fileExt = Path.GetExtension(filePath);

                            // An Excel file per Const.excelExt is required only when a template
                            // exists; otherwise any extension is accepted.
                            if (isExistTemplate)
                            {
                                if (!Const.excelExt.Contains(fileExt.ToLower()))
                                {
                                    throw new Exception("请导入excel文件！");
                                }
                            }

                            // Stored under a new GUID name with the original extension, for
                            // example "a.xlsx" becomes "<guid>.xlsx", so uploads do not collide.
                            // The previous file is not deleted here.
                            string newfile = Guid.NewGuid().ToString() + fileExt;

                            File.Copy(filePath, Path.Combine(_filePath, newfile), true);

                            // Value holds only the file name; the other actions combine it with
                            // _filePath.
                            cbfjAttachment.Value = newfile;

                            control.uiTextBox.Text = newfile;
                            #endregion
                        }
                        break;
                    case AttachmentEventEnum.DOWNLOAD:
                        {
                            #region 下载
                            // A blank value or a missing file ends the action silently, with no
                            // message.
                            if (string.IsNullOrWhiteSpace(cbfjAttachment.Value))
                            {
                                return;
                            }

                            string f = Path.Combine(_filePath, cbfjAttachment.Value);

                            if (!File.Exists(f))
                            {
                                return;
                            }

                            File.Copy(f, filePath, true);

                            UIMessageDialog.ShowInfoDialog(this, "下载成功！", Style);
                            #endregion
                        }
                        break;
                    case AttachmentEventEnum.DOWNLOAD_TEMPLATE:
                        {
                            #region 下载（模板）
                            if (!isExistTemplate)
                            {
                                return;
                            }

                            string f = Path.Combine(_filePath, cbfjAttachment.MBName);

                            // Copying the template overwrites any existing file at the
                            // destination.
                            File.Copy(f, filePath, true);

                            UIMessageDialog.ShowInfoDialog(this, "下载成功！", Style);
                            #endregion
                        }
                        break;
                    case AttachmentEventEnum.DEL:
                        {
                            #region 删除附件
                            // Deletion goes by the stored name, and Value is cleared only
                            // afterwards, so if the delete throws, the catch below leaves Value
                            // unchanged.
                            FileHelper.DeleteFile(Path.Combine(_filePath, cbfjAttachment.Value));

                            cbfjAttachment.Value = "";

                            control.uiTextBox.Text = "";
                            #endregion
                        }
                        break;
                    case AttachmentEventEnum.PREVIEW:
                        {
                            #region 打开

                            if (string.IsNullOrWhiteSpace(cbfjAttachment.Value))
                            {
                                return;
                            }

                            string f = Path.Combine(_filePath, cbfjAttachment.Value);

                            if (!File.Exists(f))
                            {
                                return;
                            }

                            System.Diagnostics.Process.Start(f);

                            #endregion
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure, including the non-Excel check thrown above, is shown as a message
                // dialog and logged at Info level with the action name.
                UIMessageDialog.ShowInfoDialog(this, ex.Message, Style);
                LogManager.Instance.Info($"{eventType}:{ex}");
            }
        }
    }
}
