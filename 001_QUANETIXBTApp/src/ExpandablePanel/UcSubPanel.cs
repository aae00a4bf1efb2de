/*
 * A scoring point's row: a title label above UcPanel's page boxes, its 无 box and its two buttons.
 * Every edit or press is passed on as one Changed event tagged with an EventTypeEnum. PanelInfo
 * builds a fresh snapshot of the row's values each time it is read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.UI;

namespace QUANETIX.BT.App.ExpandablePanel
{
    /// <summary>
    /// A scoring point (评分点) of a review item: its title over its page-range row (ucPanel1).
    /// Changed tells each edit of the row and each press of its buttons.
    /// </summary>
    public class UcSubPanel : UserControl
    {
        private readonly Label titleLabel;
        public UcPanel ucPanel1;

        public event Action<EventTypeEnum> Changed;

        public UcSubPanel()
        {
            Size = new Size(320, 62);
            Margin = new Padding(0);
            titleLabel = new Label { Dock = DockStyle.Top, Height = 26, Padding = new Padding(20, 0, 0, 0), TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            ucPanel1 = new UcPanel { Dock = DockStyle.Fill };
            // Each keystroke raises Changed, so a listener also sees partial numbers, such as 1
            // while 12 is being typed.
            ucPanel1.txtStartPage.TextChanged += (sender, e) => Changed?.Invoke(EventTypeEnum.PageTextChanged);
            ucPanel1.txtEndPage.TextChanged += (sender, e) => Changed?.Invoke(EventTypeEnum.PageTextChanged);
            ucPanel1.chkPageIndex.CheckedChanged += (sender, e) =>
            {
                // Checking 无 disables both page boxes but keeps their text. PanelInfo then still
                // carries the old pages beside NoPageIndex true.
                ucPanel1.txtStartPage.Enabled = ucPanel1.txtEndPage.Enabled = !ucPanel1.chkPageIndex.Checked;
                Changed?.Invoke(EventTypeEnum.PageIndexCheckedChanged);
            };
            ucPanel1.btnPreview.Click += (sender, e) => Changed?.Invoke(EventTypeEnum.Preview);
            ucPanel1.btnSave.Click += (sender, e) => Changed?.Invoke(EventTypeEnum.Save);
            // The Fill control is added before the Top one. WinForms docks the last-added control
            // first, so the title takes its 26 pixels at the top and the row fills the rest.
            Controls.Add(ucPanel1);
            Controls.Add(titleLabel);
        }

        public string Title
        {
            get => titleLabel.Text;
            set => titleLabel.Text = value;
        }

        public string ID { get; set; }

        /// <summary>
        /// A new object is made on each read, so a copy taken earlier does not follow later edits.
        /// </summary>
        public PanelInfo PanelInfo => new PanelInfo { ID = ID, Text = Title, NoPageIndex = ucPanel1.chkPageIndex.Checked, StartPage = ucPanel1.txtStartPage.Text, EndPage = ucPanel1.txtEndPage.Text };
    }

    /// <summary>A scoring point's page-range row: start and end page, "无" (no page index), preview and save.</summary>
    public class UcPanel : FlowLayoutPanel
    {
        /// <summary>
        /// These are public fields so that UcNavMenu and UcSubPanel can fill them and hook their
        /// events directly.
        /// </summary>
        public TextBox txtStartPage = new TextBox { Width = 44 };
        public TextBox txtEndPage = new TextBox { Width = 44 };
        public CheckBox chkPageIndex = new CheckBox { Text = "无", AutoSize = true };
        public UIButton btnPreview = new UIButton { Text = "预览", Size = new Size(48, 24), Cursor = Cursors.Hand };
        public UIButton btnSave = new UIButton { Text = "保存", Size = new Size(48, 24), Cursor = Cursors.Hand };

        public UcPanel()
        {
            Padding = new Padding(16, 0, 0, 0);
            WrapContents = false;
            Controls.Add(new Label { Text = "页码", AutoSize = true, Margin = new Padding(3, 7, 0, 0) });
            Controls.Add(txtStartPage);
            Controls.Add(new Label { Text = "至", AutoSize = true, Margin = new Padding(0, 7, 0, 0) });
            Controls.Add(txtEndPage);
            Controls.Add(chkPageIndex);
            Controls.Add(btnPreview);
            Controls.Add(btnSave);
        }
    }
}
