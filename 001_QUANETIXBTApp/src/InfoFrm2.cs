/*
 * Builds a two-pane browser: a navigation tree on the left and, on the right, either a project
 * info page or one shared PDF viewer. On load, the tree is read from an XML directory file that
 * the configuration's "评标办法" attachment points to, and a tick is set on every node that has a
 * configured value. Each click swaps the right pane and then passes the node and page index
 * through `doinvokeParent` to whichever pages are subscribed. The viewer is created during load,
 * so clicks that show it depend on load having finished.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using PdfiumViewer;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public class InfoFrm2 : UIForm
    {
        /// <summary>
        /// The project's folder and configuration this browser shows.
        /// </summary>
        private string _filePath = string.Empty;
        private Configuration _configuration;
        /// <summary>
        /// Created once in load and reused for every node except the project info node.
        /// </summary>
        private PdfViewFrm pdfFrm;

        /// <summary>
        /// Multicast callback; the viewer stays subscribed for the form's lifetime, while a project
        /// info page is subscribed only while it is shown.
        /// </summary>
        public Action<TreeNode, int> doinvokeParent;

        private UINavMenu uiNavMenu1;
        private UIPanel uiPanel1;
        private IContainer components = null;

        public InfoFrm2(string path="", Configuration configuration = null)
        {
            this.InitializeComponent();
            _filePath = path;
            _configuration = configuration;
            // A static event is used, so any viewer can set a tick on this menu; `Dispose` removes
            // the handler.
            PdfViewFrm.EventSetTips += SetNoteTips;
        }

        private void uiNavMenu1_MenuItemClick(TreeNode node, NavMenuItem item, int pageIndex)
        {
            // The project info page shown before is let go, with its subscription; the viewer is kept.
            foreach (ProjectInfoFrm old in uiPanel1.Controls.OfType<ProjectInfoFrm>().ToList())
            {
                // The handler is removed before disposal so that later clicks never reach a
                // disposed page.
                doinvokeParent -= old.ParentDataChanged;
                old.Dispose();
            }
            // This also detaches the viewer without disposing it, so the branch below can add it
            // back.
            uiPanel1.Controls.Clear();
            if ("项目信息".Equals(node.Text))
            {
                ProjectInfoFrm uiform = new ProjectInfoFrm(_configuration)
                {
                    TopLevel = false,
                    Location = new Point(0, 0),
                    Dock = DockStyle.Fill
                };
                this.uiPanel1.Controls.Add(uiform);
                doinvokeParent += uiform.ParentDataChanged;
                uiform.Show();
            }
            else
            {
                this.uiPanel1.Controls.Add(pdfFrm);
                pdfFrm.Show();
            }
            // The delegate is null when nothing is subscribed, for example when load failed.
            if (doinvokeParent!=null)
            {
                doinvokeParent(node, pageIndex);
            }
        }

        /// <summary>
        /// 批注提示
        /// </summary>
        /// <param name="isShow"></param>
        public void SetNoteTips(bool isShow)
        {
            // The tick goes on whichever node is selected when the event fires.
            this.uiNavMenu1.SetNodeTipsText(this.uiNavMenu1.SelectedNode, isShow ? "√" : "");
        }
        // Form 重写 Dispose，以清理组件列表。
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The viewers' event is static: a closed browser leaves it.
            if (disposing)
                PdfViewFrm.EventSetTips -= SetNoteTips;

            base.Dispose(disposing);
        }

        /// <summary>
        /// 目录加载
        /// </summary>
        private void InfoFrm2_Load(object sender, EventArgs e)
        {
            // On either failure the tree stays empty and the viewer is never created.
            if (!Directory.Exists(_filePath) || _configuration== null)
            {
                UIMessageDialog.ShowErrorDialog(this, "招标文件打开失败!");
                return;
            }
            var attachment = _configuration.Attachments?.AttachmentList.Where(m => m.Token == "评标办法").FirstOrDefault();
            if (string.IsNullOrWhiteSpace(attachment?.Value))
            {
                UIMessageDialog.ShowErrorDialog(this, "招标文件打开失败!");
                return;
            }
            var path = Path.Combine(_filePath, attachment.Value);
            var dirConfig = XmlHelper.DeserializeByPath<FileDirectorys>(path);

            //项目信息
            TreeNode nodeProjectInfo = new TreeNode("项目信息");
            this.uiNavMenu1.Nodes.Add(nodeProjectInfo);

            // Directories named "其他" are left out here and merged into the single node added after
            // the loop.
            foreach (var directory in dirConfig.DirectoryList.Where(nl => nl.Text != "其他"))
            {
                // An `EvalType` of "1" makes a childless node. Its `Name` is the value of the
                // first node list entry whose text matches the directory text, or null when there
                // is none.
                if ("1".Equals(directory.EvalType))
                {
                    var parentNode = new TreeNode(directory.Text);
                    parentNode.Name = directory.NodesList[0].NodeList.Where(n => n.Text == directory.Text).FirstOrDefault()?.Value;
                    uiNavMenu1.Nodes.Add(parentNode);
                    continue;
                }
                List<TreeNode> nodes = new List<TreeNode>();

                // Only the first entry of `NodesList` is read, so a directory with an empty
                // `NodesList` throws here.
                var nodeList = directory.NodesList[0].NodeList;
                foreach (var node in nodeList)
                {
                    TreeNode child = new TreeNode(node.Text);
                    child.Name = node.Value;
                    nodes.Add(child);
                }
                //判断是否有工程量清单
                if (GlobalHelper.IsExistBill && directory.Text.Contains("商务标评审"))
                {
                    // The bill node is added only when the configuration lacks it; it gets no
                    // `Name`, so it never receives a tick.
                    if (directory.NodesList[0].NodeList.Count(m => m.Text == "已标价工程量清单") == 0)
                    {
                        TreeNode billChild = new TreeNode("已标价工程量清单");
                        nodes.Add(billChild);
                    }
                }
                // Each group ends with an "其他" child unless the configuration already lists one.
                if (!nodeList.Exists(n => n.Text == "其他"))
                {
                    TreeNode child = new TreeNode("其他");
                    nodes.Add(child);
                }
                var parentNode2 = new TreeNode(directory.Text, nodes.ToArray());
                uiNavMenu1.Nodes.Add(parentNode2);
            }

            var othersParent = new TreeNode("其他");
            var othersDir = dirConfig.DirectoryList.Where(op => op.Text == "其他").FirstOrDefault();
            var others = othersDir?.NodesList.FirstOrDefault()?.NodeList.Where(o => o.Text == "其他").FirstOrDefault();
            // `Name` stays empty when no value is configured, so this node then shows no tick.
            if (others != null && others.Value.IsNotNull())
            {
                othersParent.Name = others.Value;
            }
            uiNavMenu1.Nodes.Add(othersParent);

            this.uiNavMenu1.SelectFirst();

            // A non-blank `Name` means the node carries a configured value. Only the top two
            // levels are checked.
            foreach (TreeNode parentNode in uiNavMenu1.Nodes)
            {
                if (!string.IsNullOrWhiteSpace(parentNode.Name))
                {
                    uiNavMenu1.SetNodeTipsText(parentNode, "√");
                }

                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    if (!string.IsNullOrWhiteSpace(childNode.Name))
                    {
                        uiNavMenu1.SetNodeTipsText(childNode, "√");
                    }
                }
            }

            var pdfViewData = new PdfViewData()
            {
                FilePath = _filePath,
                AttachmentPath=path,
                FileDirectorys= dirConfig
            };
            // The viewer is built after the tree and is not added to the panel until a click needs
            // it.
            pdfFrm = new PdfViewFrm(pdfViewData)
            {
                TopLevel = false,
                Location = new Point(0, 0),
                Dock = DockStyle.Fill
            };
            // This is subscribed once, so the viewer receives every click, including project info
            // clicks.
            doinvokeParent += pdfFrm.ParentDataChanged;
        }

        private void InitializeComponent()
        {
            this.uiNavMenu1 = new UINavMenu();
            this.uiPanel1 = new UIPanel();
            this.SuspendLayout();
            // 
            // uiNavMenu1
            // 
            this.uiNavMenu1.BackColor = Color.FromArgb(250, 250, 250);
            this.uiNavMenu1.BorderStyle = BorderStyle.None;
            this.uiNavMenu1.Dock = DockStyle.Left;
            this.uiNavMenu1.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            this.uiNavMenu1.FillColor = Color.FromArgb(250, 250, 250);
            this.uiNavMenu1.Font = new Font("微软雅黑", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.uiNavMenu1.ForeColor = Color.FromArgb(48, 48, 48);
            this.uiNavMenu1.FullRowSelect = true;
            this.uiNavMenu1.HoverColor = Color.FromArgb(230, 230, 230);
            this.uiNavMenu1.ItemHeight = 50;
            this.uiNavMenu1.Location = new Point(0, 0);
            this.uiNavMenu1.MenuStyle = UIMenuStyle.Custom;
            this.uiNavMenu1.Name = "uiNavMenu1";
            this.uiNavMenu1.SelectedColor = Color.FromArgb(240, 240, 240);
            this.uiNavMenu1.ShowLines = false;
            this.uiNavMenu1.ShowOneNode = true;
            this.uiNavMenu1.ShowTips = true;
            this.uiNavMenu1.Size = new Size(267, 450);
            this.uiNavMenu1.Style = UIStyle.Custom;
            this.uiNavMenu1.TabIndex = 0;
            this.uiNavMenu1.TipsColor = Color.FromArgb(44, 155, 255);
            this.uiNavMenu1.MenuItemClick += new UINavMenu.OnMenuItemClick(this.uiNavMenu1_MenuItemClick);
            // 
            // uiPanel1
            // 
            this.uiPanel1.Dock = DockStyle.Fill;
            this.uiPanel1.FillColor = Color.Transparent;
            this.uiPanel1.Font = new Font("微软雅黑", 12F);
            this.uiPanel1.Location = new Point(267, 0);
            this.uiPanel1.Margin = new Padding(4, 5, 4, 5);
            this.uiPanel1.MinimumSize = new Size(1, 1);
            this.uiPanel1.Name = "uiPanel1";
            this.uiPanel1.RadiusSides = UICornerRadiusSides.None;
            this.uiPanel1.RectSides = ToolStripStatusLabelBorderSides.None;
            this.uiPanel1.Size = new Size(533, 450);
            this.uiPanel1.Style = UIStyle.Custom;
            this.uiPanel1.TabIndex = 1;
            this.uiPanel1.Text = null;
            // 
            // InfoFrm2
            // 
            this.AutoScaleDimensions = new SizeF(10F, 21F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(this.uiPanel1);
            this.Controls.Add(this.uiNavMenu1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoFrm2";
            this.Padding = new Padding(0);
            this.ShowRadius = false;
            this.ShowRect = false;
            this.ShowTitle = false;
            this.Style = UIStyle.Custom;
            this.Text = "InfoFrm2";
            this.Load += new EventHandler(this.InfoFrm2_Load);
            this.ResumeLayout(false);
        }
    }
}
