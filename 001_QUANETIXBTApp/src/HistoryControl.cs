/*
 * Shows one recent project as a card: a number, a project-name link, the tenderer and the project
 * file, with a delete button. Clicking the link calls Open, which records the card's file in the
 * shared static OpeningPath and then raises OpenProjectEvent, so any handler can read which file
 * is being opened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// One recent-projects card: number, project name (a link that raises OpenProjectEvent),
    /// tenderer and project file, and a delete button that raises DeleteEvent; the sender is the card.
    /// </summary>
    public class HistoryControl : UserControl
    {
        public UILinkLabel uiLinkLabelProjectName;
        private UILabel lblNumber;
        private UILabel lblZbr;
        private UILabel lblPath;
        private UIButton btnDelete;
        private string _zbr;
        private string _path;

        public event EventHandler DeleteEvent;
        public event EventHandler OpenProjectEvent;

        public HistoryControl()
        {
            InitializeComponent();
        }

        /// <summary>The project file of the card opened last (the open project's file).</summary>
        public static string OpeningPath { get; private set; }

        /// <summary>Opens the card's project, as a click on its name does.</summary>
        public void Open()
        {
            // This is set before the event is raised so that handlers already see this card's
            // file. MainFrm.OpenProject keeps it as the file to pack the project back into.
            OpeningPath = Path;
            OpenProjectEvent?.Invoke(this, EventArgs.Empty);
        }

        public string Number
        {
            get => lblNumber.Text;
            set => lblNumber.Text = value;
        }

        /// <summary>招标人 (the tenderer).</summary>
        public string Zbr
        {
            get => _zbr;
            set
            {
                _zbr = value;
                // The label shows a prefix, but the property keeps the raw value. For example, "A"
                // is shown as "招标人：A", while Zbr returns "A".
                lblZbr.Text = "招标人：" + value;
            }
        }

        /// <summary>The project file.</summary>
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                lblPath.Text = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Height - 1 puts the separator line on the card's last pixel row, inside its drawable
            // area.
            e.Graphics.DrawLine(Pens.Gainsboro, 0, Height - 1, Width, Height - 1);
        }

        private void InitializeComponent()
        {
            lblNumber = new UILabel { Location = new Point(10, 0), Size = new Size(40, 50), TextAlign = ContentAlignment.MiddleCenter, Font = new Font("微软雅黑", 12F) };
            uiLinkLabelProjectName = new UILinkLabel { Location = new Point(60, 4), AutoSize = true, Font = new Font("微软雅黑", 11F), LinkBehavior = LinkBehavior.HoverUnderline };
            lblZbr = new UILabel { Location = new Point(60, 28), AutoSize = true, ForeColor = Color.DimGray, Font = new Font("微软雅黑", 9F) };
            lblPath = new UILabel { Location = new Point(300, 28), AutoSize = true, ForeColor = Color.DimGray, Font = new Font("微软雅黑", 9F) };
            btnDelete = new UIButton { Text = "删除", Location = new Point(660, 10), Size = new Size(70, 30), Anchor = AnchorStyles.Top | AnchorStyles.Right, Cursor = Cursors.Hand, RectColor = Color.Silver };
            uiLinkLabelProjectName.LinkClicked += (sender, e) => Open();
            btnDelete.Click += (sender, e) => DeleteEvent?.Invoke(this, e);
            BackColor = Color.White;
            Size = new Size(750, 50);
            Controls.AddRange(new Control[] { lblNumber, uiLinkLabelProjectName, lblZbr, lblPath, btnDelete });
        }
    }
}
