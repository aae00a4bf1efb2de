using System;
using System.Drawing;
using System.Windows.Forms;
using OfficeControlLib;
using QUANETIX.BT.Common;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>Why PdfViewFrm opens OfficeFrm: a Word file just imported, the node's Word file to edit, a new one.</summary>
    public enum OfficeFrmEntryMode
    {
        Load,
        Edit,
        AddWord
    }

    /// <summary>
    /// The Word editor of an outline node: the Office control edits the Word file (a new one when
    /// it does not exist yet); when the user is done with it, the PDF is written and the form
    /// closes. IsCancelOrException: no PDF was written (the form was closed first, or the
    /// conversion failed). Opening the control throws when no Office is there.
    /// </summary>
    public class OfficeFrm : UIForm
    {
        private readonly OfficeControl officeControl1 = new OfficeControl { Dock = DockStyle.Fill };
        private readonly string _pdfPath;

        public bool IsCancelOrException { get; private set; } = true;

        public OfficeFrm(OfficeFrmEntryMode entryMode, string wordPath, string pdfPath)
        {
            _pdfPath = pdfPath;
            Text = entryMode == OfficeFrmEntryMode.AddWord ? "新建" : entryMode == OfficeFrmEntryMode.Edit ? "编辑" : "导入文件";
            RectColor = StyleHelper.FormTitleColor;
            ClientSize = new Size(600, 200);
            Controls.Add(officeControl1);
            officeControl1.DocumentClosed += officeControl1_DocumentClosed;
            officeControl1.Open(wordPath);
        }

        private void officeControl1_DocumentClosed(object sender, EventArgs e)
        {
            try
            {
                officeControl1.SaveAsPdf(_pdfPath);
                IsCancelOrException = false;
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error("Word转PDF", ex.ToString());
                UIMessageDialog.ShowErrorDialog(this, "Word转PDF失败!", UIStyle.Red);
            }
            Close();
        }
    }
}
