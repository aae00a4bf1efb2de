/*
 * Lists up to ten of the most recently modified project history entries as cards, and lets the
 * user delete an entry or open the project it points to. Deleting removes the card and its history
 * node, rewrites the history file, deletes the project file and renumbers the remaining cards.
 * Opening first saves the current project through the main form, then unpacks the archive into a
 * new temporary folder and reads its configuration. It then initialises the CA service and hands
 * the folder to the main form. The main form, history file name and unpack paths are static
 * fields, so every instance of this page shares them.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public partial class HistoryFrm : UIPage
    {
        /// <summary>
        /// 历史记录文件名
        /// </summary>
        private static string _historyFileName = string.Empty;
        /// <summary>
        /// 压缩包解压后的存放路径
        /// </summary>
        private static string _filePath = string.Empty;
        /// <summary>
        /// Holds the opened archive's name without its extension, which is passed to the main form
        /// with the unpack folder.
        /// </summary>
        private static string _fileName = string.Empty;
        private readonly History _history = null;
        private static MainFrm _mainFrm = null;
        

        public HistoryFrm(MainFrm mainFrm, History history, string historyFileName)
        {
            InitializeComponent();
            RectColor = StyleHelper.FormTitleColor;
            _mainFrm = mainFrm;
            _history = history;
            _historyFileName = historyFileName;
        }

        private void HistoryFrm_Load(object sender, EventArgs e)
        {
            LoadHistory();
        }

        /// <summary>
        /// 加载历史记录列表
        /// </summary>
        private void LoadHistory()
        {
            if (_history == null)
                return;

            // Sorted newest first, so index 0 is the most recent entry.
            List<HistoryNode> historyList = _history.Nodes.OrderByDescending(h => h.ModifyTime).ToList();
            int count = historyList.Count;
            if (count == 0)
                return;

            // Caps the list at ten cards: fourteen nodes still give ten cards.
            int max = count > 10 ? 10 : count;
            // Cards are added from the oldest shown to the newest. The last Top-docked control
            // added sits highest, so with three nodes the cards go in as 3, 2, 1 and card 1 shows
            // at the top.
            for (int i = max - 1; i > -1; i--)
            {
                var historyControl = new HistoryControl();
                historyControl.Size = new Size(750, 50);
                historyControl.Dock = DockStyle.Top;
                historyControl.Name = "historyCard" + (i + 1);
                historyControl.uiLinkLabelProjectName.LinkColor = System.Drawing.Color.FromArgb(44, 115, 255);
                // The 1-based rank shown on the card, which deletion later uses to renumber the
                // others.
                historyControl.Number = (i + 1).ToString();
                historyControl.uiLinkLabelProjectName.Text = historyList[i].ProjectName;
                historyControl.Zbr = historyList[i].zbr;
                historyControl.Path = historyList[i].Path;
                historyControl.DeleteEvent += new EventHandler(DeleteHistoryEvent);
                historyControl.OpenProjectEvent += new EventHandler(OpenProjectEvent);
                this.Controls.Add(historyControl);
            }
        }

        /// <summary>
		/// 删除历史记录方法
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteHistoryEvent(object sender, EventArgs e)
        {
            // e is null when the caller has already asked (a card whose file is missing)
            if (e == null || UIMessageDialog.ShowAskDialog(this, "是否删除该历史记录！", UIStyle.Blue))
            {
                try
                {
                    // The sender is the card that raised the event, and its Path identifies the
                    // history node.
                    HistoryControl hc = (HistoryControl)sender;
                    this.Controls.Remove(hc);

                    //删除历史记录节点
                    var historyNode = _history.Nodes.Find(n => n.Path == hc.Path);
                    _history.Nodes.Remove(historyNode);
                    //重新生成历史记录文件
                    XmlHelper.SerializerFile(_history, _historyFileName);

                    string projFile = hc.Path;
                    if (File.Exists(projFile)) { File.Delete(projFile); }

                    // Closes the gap in numbering: deleting card 2 of 1 to 4 turns cards 3 and 4
                    // into 2 and 3.
                    foreach (HistoryControl card in this.Controls)
                    {
                        if (card.Number.ToInt() > hc.Number.ToInt())
                        {
                            card.Number = (card.Number.ToInt() - 1).ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and the card may already have left the page by
                    // then.
                    LogManager.Instance.Error("历史记录删除错误", ex.Message);
                }
            }
        }

        /// <summary>
        /// 打开方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenProjectEvent(object sender, EventArgs e)
        {
            try
            {
                HistoryControl hc = (HistoryControl)sender;
                //项目文件
                string path = hc.Path;
                if (!File.Exists(path))
                {
                    if (UIMessageDialog.ShowAskDialog(this, "文件不存在，是否删除该记录？", UIStyle.Blue))
                    {
                        // Passing a null e makes the delete handler skip its own confirmation,
                        // since the user has just answered one.
                        DeleteHistoryEvent(hc, null);
                    }
                    return;
                }

                WaitHelper.Show("文件解析中，请稍候...");
                _fileName = Path.GetFileNameWithoutExtension(path);
                // A fresh GUID folder per open keeps each unpack apart from earlier ones.
                _filePath = Path.Combine(PathHelper.AppTemporaryDir, Guid.NewGuid().ToString());
                if (!Directory.Exists(_filePath)) Directory.CreateDirectory(_filePath);
                // The open project is packed back first: it may be this very file.
                _mainFrm.SaveProject();
                // Un7Z reports success as a bool, and an empty string is given as the password
                // argument.
                var result = SevZipHelper.Un7Z(path, _filePath, "");
                // The wait indicator is closed before any dialog appears, whether or not unpacking
                // worked.
                WaitHelper.Close();

                if (!result)
                {
                    UIMessageDialog.ShowErrorDialog(this, "文件解析失败!", UIStyle.Red);
                    return;
                }
                //反序列化配置文件
                Configuration configuration = null;
                var configNewFilePath = Path.Combine(_filePath, "StageInfo.xml");
                // StageInfo.xml in the archive selects Configuration1.xml; otherwise
                // Configuration.xml is read.
                if (File.Exists(configNewFilePath))
                {
                    var configFilePath = Path.Combine(_filePath, "Configuration1.xml");
                    configuration = XmlHelper.DeserializeByPath<Configuration>(configFilePath);
                }
                else
                {
                    var configFilePath = Path.Combine(_filePath, "Configuration.xml");
                    configuration = XmlHelper.DeserializeByPath<Configuration>(configFilePath);
                }

                var zxNode = configuration?.Attachments?.AttachmentList.Find(m => m.Token == "合肥中心标志");
                // The flag is true only when an attachment with that token exists and its Value is
                // "1"; a missing configuration or missing attachments leaves it false.
                bool isAhZsService = zxNode != null && zxNode.Value == "1";
                // If initialisation fails, the project is not opened, though it has already been
                // unpacked.
                if (!AhCaService.Init(out AuthTpyeEnum authType, _mainFrm, 1, isAhZsService)) return;
                //加载项目
                _mainFrm.OpenProject(_filePath, _fileName);
            }
            catch (Exception ex)
            {
                // Closes the wait indicator again in case the exception came before it was closed.
                WaitHelper.Close();
                LogManager.Instance.Error("打开项目失败", ex.ToString());
                UIMessageDialog.ShowErrorDialog(this, "项目打开失败!", UIStyle.Red);
                return;
            } 
        }
    }
}
