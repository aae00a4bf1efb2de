using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUANETIX.BT.App.forms;
using QUANETIX.BT.App.forms2;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// The main window: a bar (open a project file, the open project's outline, its name, About) over the
    /// recent-projects page (HistoryFrm), whose records it keeps in History.xml in the program's
    /// folder. The open project is packed back into its file by timerBackup and on closing.
    /// </summary>
    public class MainFrm : UIForm
    {
        /// <summary>Packs the open project back into its file; the signing steps pause it.</summary>
        public Timer timerBackup;
        /// <summary>The multi-stage dialog the wizard shows after signing.</summary>
        public Form _stageForm;
        private UIPanel barPanel;
        private UIButton btnOpen;
        private UIButton btnOutline;
        private UIButton btnAbout;
        private UILabel lblProject;
        private IContainer components;
        private readonly string _historyFileName = Path.Combine(PathHelper.AppDir, "History.xml");
        private readonly History _history;
        private HistoryFrm _historyFrm;
        private InfoFrm _infoFrm;
        private UIForm _outline; // the outline browser, its Tag the ConfData it shows
        private string _projectFile;

        public MainFrm()
        {
            InitializeComponent();
            RectColor = StyleHelper.FormTitleColor;
            _history = XmlHelper.DeserializeByPath<History>(_historyFileName) ?? new History();
            ShowHistory();
        }

        /// <summary>The open project (null before one is opened).</summary>
        public ConfData ConfData { get; private set; }

        private void ShowHistory()
        {
            if (_historyFrm != null)
            {
                Controls.Remove(_historyFrm);
                _historyFrm.Dispose();
            }
            _historyFrm = new HistoryFrm(this, _history, _historyFileName) { Dock = DockStyle.Fill };
            Controls.Add(_historyFrm);
            _historyFrm.BringToFront();
            _historyFrm.Show();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Title = "打开项目文件" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenProjectFile(dialog.FileName);
        }

        /// <summary>
        /// Records the project file in the recent projects (its name and tenderer from its
        /// configuration, its path, now) and opens it as its card opens it.
        /// </summary>
        public void OpenProjectFile(string path)
        {
            path = Path.GetFullPath(path);
            string folder = Path.Combine(PathHelper.AppTemporaryDir, Guid.NewGuid().ToString());
            Configuration configuration = null;
            if (SevZipHelper.Un7Z(path, folder))
                configuration = XmlHelper.DeserializeByPath<Configuration>(Path.Combine(folder, Configuration.FileNameIn(folder)));
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            if (configuration == null)
            {
                UIMessageDialog.ShowErrorDialog(this, "文件解析失败!", UIStyle.Red);
                return;
            }
            List<SummaryItem> zb = configuration.GetSummaryItems("zb");
            _history.Nodes.RemoveAll(n => n.Path == path);
            _history.Nodes.Add(new HistoryNode
            {
                ProjectName = zb.Find(i => i.Token == "ZB_PRJ_XMMC")?.Value ?? Path.GetFileNameWithoutExtension(path),
                zbr = zb.Find(i => i.Token == "ZB_PRJ_ZBR")?.Value,
                Path = path,
                ModifyTime = DateTime.Now
            });
            XmlHelper.SerializerFile(_history, _historyFileName);
            ShowHistory();
            _historyFrm.Controls.OfType<HistoryControl>().FirstOrDefault(c => c.Path == path)?.Open();
        }

        /// <summary>
        /// Loads the project unpacked in folder (from the project file of the card opened,
        /// fileName its name): the configuration, the 评标办法 outline and the project's state in
        /// GlobalHelper. The project open until then was packed back into its file before that
        /// file was unpacked. The bid wizard for it then takes the place of the recent projects
        /// (of the wizard of the project open until then).
        /// </summary>
        public void OpenProject(string folder, string fileName)
        {
            Configuration configuration = GlobalHelper.LoadProject(folder, fileName);
            string pbbf = configuration?.Attachments?.AttachmentList.Find(a => a.Token == "评标办法")?.Value;
            var confData = new ConfData
            {
                FilePath = folder,
                Configuration = configuration,
                ConfigurationFilePath = Path.Combine(folder, GlobalHelper.ConfigurationFileName),
                PbbfFilePath = string.IsNullOrWhiteSpace(pbbf) ? null : Path.Combine(folder, pbbf)
            };
            confData.PbbfEntity = confData.PbbfFilePath == null ? null : XmlHelper.DeserializeByPath<FileDirectorys>(confData.PbbfFilePath);
            ConfData = confData;
            _projectFile = HistoryControl.OpeningPath;
            lblProject.Text = "当前项目：" + (GlobalHelper.GetZbValueByToken("ZB_PRJ_XMMC") ?? fileName);
            timerBackup.Start();
            if (_infoFrm != null)
            {
                Controls.Remove(_infoFrm);
                _infoFrm.Dispose();
            }
            _infoFrm = new InfoFrm(confData, this) { Dock = DockStyle.Fill };
            Controls.Add(_infoFrm);
            _infoFrm.BringToFront();
            _historyFrm.Visible = false;
            _infoFrm.Show();
        }

        /// <summary>Writes the open project's configuration and packs its folder back into its project file.</summary>
        public void SaveProject()
        {
            if (ConfData == null || string.IsNullOrEmpty(_projectFile) || !Directory.Exists(ConfData.FilePath))
                return;
            if (ConfData.Configuration != null)
                XmlHelper.SerializerFile(ConfData.Configuration, ConfData.ConfigurationFilePath);
            if (!SevZipHelper.Zip7zFiles(Directory.GetFileSystemEntries(ConfData.FilePath).ToList(), _projectFile))
                LogManager.Instance.Error("项目备份失败", _projectFile);
        }

        /// <summary>The open project's outline browser, in a window of its own.</summary>
        private void btnOutline_Click(object sender, EventArgs e)
        {
            if (ConfData == null)
            {
                UIMessageDialog.ShowInfoDialog(this, "请先打开项目!");
                return;
            }
            // One browser at a time (its pages keep static state): the open one comes to the front,
            // unless it shows a project opened before this one.
            if (_outline != null && !_outline.IsDisposed)
            {
                if (_outline.Tag == ConfData)
                {
                    _outline.Activate();
                    return;
                }
                _outline.Close();
            }
            var host = _outline = new UIForm { Text = "项目目录", ClientSize = new Size(1200, 700), RectColor = StyleHelper.FormTitleColor, ShowDragStretch = true, Tag = ConfData };
            var infoFrm2 = new InfoFrm2(ConfData.FilePath, ConfData.Configuration) { TopLevel = false, Dock = DockStyle.Fill };
            host.Controls.Add(infoFrm2);
            infoFrm2.Show();
            host.Show(this);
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
            timerBackup = new Timer(components) { Interval = 5 * 60 * 1000 };
            timerBackup.Tick += (sender, e) => SaveProject();
            barPanel = new UIPanel { Dock = DockStyle.Top, Height = 45, Padding = new Padding(0, 0, 0, 1), FillColor = Color.White, RectColor = Color.Gainsboro, RectSides = ToolStripStatusLabelBorderSides.Bottom };
            btnOpen = new UIButton { Text = "打开项目", Dock = DockStyle.Left, Width = 110, Cursor = Cursors.Hand, RectColor = Color.Transparent, Font = new Font("微软雅黑", 11F) };
            btnOpen.Click += btnOpen_Click;
            btnOutline = new UIButton { Text = "项目目录", Dock = DockStyle.Left, Width = 110, Cursor = Cursors.Hand, RectColor = Color.Transparent, Font = new Font("微软雅黑", 11F) };
            btnOutline.Click += btnOutline_Click;
            lblProject = new UILabel { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("微软雅黑", 11F) };
            btnAbout = new UIButton { Text = "关于", Dock = DockStyle.Right, Width = 90, Cursor = Cursors.Hand, RectColor = Color.Transparent, Font = new Font("微软雅黑", 11F) };
            btnAbout.Click += btnAbout_Click;
            barPanel.Controls.Add(lblProject);
            barPanel.Controls.Add(btnOutline);
            barPanel.Controls.Add(btnOpen);
            barPanel.Controls.Add(btnAbout);
            Controls.Add(barPanel);
            ClientSize = new Size(1000, 650);
            Icon = Properties.Resources.Icon;
            Name = "MainFrm";
            ShowDragStretch = true;
            Text = "星河e采投标文件制作软件";
            FormClosing += (sender, e) => SaveProject();
        }
    }
}
