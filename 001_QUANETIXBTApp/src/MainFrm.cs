using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUANETIX.BT.App.forms;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// The main window: a bar with the About button over the recent-projects page (HistoryFrm),
    /// whose records it keeps in History.xml in the program's folder.
    /// </summary>
    public class MainFrm : UIForm
    {
        /// <summary>Packs the open project back into its file; the signing steps pause it.</summary>
        public Timer timerBackup;
        /// <summary>The multi-stage dialog the wizard shows after signing.</summary>
        public Form _stageForm;
        private UIPanel barPanel;
        private UIButton btnAbout;
        private IContainer components;
        private readonly string _historyFileName = Path.Combine(PathHelper.AppDir, "History.xml");

        public MainFrm()
        {
            InitializeComponent();
            RectColor = StyleHelper.FormTitleColor;
            var history = XmlHelper.DeserializeByPath<History>(_historyFileName) ?? new History();
            var historyFrm = new HistoryFrm(this, history, _historyFileName) { Dock = DockStyle.Fill };
            Controls.Add(historyFrm);
            historyFrm.BringToFront();
            historyFrm.Show();
        }

        /// <summary>Loads the project unpacked in folder (the next issue's work).</summary>
        public void OpenProject(string folder, string fileName)
        {
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            using (var about = new AboutFrm())
                about.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            timerBackup = new Timer(components);
            barPanel = new UIPanel { Dock = DockStyle.Top, Height = 45, Padding = new Padding(0, 0, 0, 1), FillColor = Color.White, RectColor = Color.Gainsboro, RectSides = ToolStripStatusLabelBorderSides.Bottom };
            btnAbout = new UIButton { Text = "关于", Dock = DockStyle.Right, Width = 90, Cursor = Cursors.Hand, RectColor = Color.Transparent, Font = new Font("微软雅黑", 11F) };
            btnAbout.Click += btnAbout_Click;
            barPanel.Controls.Add(btnAbout);
            Controls.Add(barPanel);
            ClientSize = new Size(1000, 650);
            Icon = Properties.Resources.Icon;
            Name = "MainFrm";
            ShowDragStretch = true;
            Text = "星河e采投标文件制作软件";
        }
    }
}
