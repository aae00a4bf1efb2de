/*
 * Builds the upload dialog with controls at fixed positions. The read-only path box is filled only
 * through the file dialog, and CheckData validates the chosen path before the dialog may close.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUANETIX.BT.Common;
using QUANETIX.UI;

namespace QUANETIX.BT.App.controls
{
    /// <summary>
    /// The upload dialog of an attachment that has a template: 选择文件 picks the file (Excel, at
    /// most 50M), 下载模板 hands its button name "模板下载" to ButtonClickHandler. OK closes it with
    /// IsOK and FilePath once the file passes.
    /// </summary>
    public class UploadFileForm : UIEditForm
    {
        /// <summary>
        /// Size limit in megabytes: CheckData compares the file length against 50 * 1024 * 1024 =
        /// 52,428,800 bytes.
        /// </summary>
        private const int LimitSize = 50; //单位M
        private readonly UITextBox txtFile;

        public delegate void ButtonClick(string btnName, string filePath);

        public event ButtonClick ButtonClickHandler;

        public string FilePath => txtFile.Text;

        public UploadFileForm()
        {
            Text = "上传唱标附件";
            ClientSize = new Size(600, 200);
            StartPosition = FormStartPosition.CenterParent;
            // Because the box is ReadOnly, FilePath changes only through the file dialog.
            txtFile = new UITextBox { ReadOnly = true, Location = new Point(20, 60), Size = new Size(440, 30), Watermark = "请选择Excel文件" };
            var btnSelect = new UIButton { Name = "选择文件", Text = "选择文件", Location = new Point(475, 58), Size = new Size(105, 34) };
            var btnTemplate = new UIButton { Name = "模板下载", Text = "下载模板", Location = new Point(20, 100), Size = new Size(105, 34) };
            btnSelect.Click += (sender, e) =>
            {
                // The filter joins Const.excelExt with ";*", so the extensions ".xls" and ".xlsx"
                // would give "Excel|*.xls;*.xlsx". A cancelled dialog leaves the path unchanged.
                using (var dialog = new OpenFileDialog { Title = "请选择唱标附件", Filter = "Excel|*" + string.Join(";*", Const.excelExt) })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        txtFile.Text = dialog.FileName;
            };
            // The path passed on may still be empty if no file has been picked yet.
            btnTemplate.Click += (sender, e) => ButtonClickHandler?.Invoke(btnTemplate.Name, FilePath);
            Controls.AddRange(new Control[] { txtFile, btnSelect, btnTemplate });
        }

        protected override bool CheckData()
        {
            // The checks run in order: a missing or empty path stops first, so the extension and
            // size are read only for a file that exists. The extension is lowercased before the
            // lookup.
            string error = !File.Exists(FilePath) ? "请选择文件！"
                : !Const.excelExt.Contains(Path.GetExtension(FilePath).ToLower()) ? "请导入excel文件！"
                : new FileInfo(FilePath).Length > LimitSize * 1024 * 1024 ? $"唱标附件大小不能超过{LimitSize}M！" : null;
            if (error != null)
                UIMessageTip.ShowError(error);
            return error == null;
        }
    }
}
