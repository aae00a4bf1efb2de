using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.App;
using QUANETIX.UI;

namespace QUANETIX.BT.Common.Forms
{
    /// <summary>
    /// A notice above the program's windows asking the user to check an imported file (extra is
    /// added to its text): its button opens the PDF in PdfViewFrm2, and the notice closes with the viewer.
    /// </summary>
    public class MessageDialog : UIForm
    {
        public MessageDialog(string title, string buttonText, string pdfPath, string extra)
        {
            Text = title;
            TopMost = true;
            ShowInTaskbar = false;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(440, 190);
            RectColor = StyleHelper.FormTitleColor;
            var button = new UIButton { Text = buttonText, Size = new Size(120, 36), Location = new Point(159, 8), Cursor = Cursors.Hand };
            button.Click += (sender, e) =>
            {
                using (var viewer = new PdfViewFrm2(pdfPath))
                    viewer.ShowDialog(this);
                Close();
            };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 52 };
            buttons.Controls.Add(button);
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "文件已导入，请确认转换后的PDF内容是否正确！" + extra });
            Controls.Add(buttons);
        }
    }
}
