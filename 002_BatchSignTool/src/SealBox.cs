/*
 * Shows a seal image in a transparent, auto-sized picture box that the user drags with the left
 * button and deletes from a right-click menu. The constructor builds the menu container first, and
 * then adds the delete item and the location handler. Each move and each delete goes to whichever
 * of MainForm or TestForm has a live Instance, with MainForm checked first, so that form keeps its
 * own record of the seal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BatchSignTool
{
    /// <summary>
    /// 印章容器
    /// </summary>
    public class SealBox : PictureBox
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr PostMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        private ToolStripMenuItem btnDelete;//右键菜单删除印章按钮
        private IContainer components;

        /// <summary>
        /// Created in InitializeComponent and owned by components; it stays detached from the
        /// control until the first right click.
        /// </summary>
        private ContextMenuStrip cmsStampBox;

        #region 初始化

        /// <summary>
        /// 构造函数
        /// </summary>
        public SealBox()
        {
            // Must run before Init, because Init adds the delete item to the menu created here;
            // the other order would throw inside Init's empty catch and leave the box without its
            // menu.
            InitializeComponent();

            this.Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                //设置图片属性
                this.SizeMode = PictureBoxSizeMode.AutoSize;
                this.BackColor = Color.Transparent;
                this.Visible = true;

                #region 右键菜单处理

                //删除印章
                btnDelete = new ToolStripMenuItem();
                btnDelete.Size = new System.Drawing.Size(124, 22);
                btnDelete.Text = "删除";
                btnDelete.Click += new EventHandler(btnDelete_Click);
                this.cmsStampBox.Items.Add(this.btnDelete);

                //印章容器位置改变事件
                this.LocationChanged += new EventHandler(SealBox_LocationChanged);

                this.BorderStyle = BorderStyle.FixedSingle;
                #endregion
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region 设置印章图像
        /// <summary>
        /// 设置图像
        /// </summary>
        /// <param name="img"></param>
        public void SetImage(Image img)
        {
            // The previous image is disposed before the new one is assigned, so callers hand
            // ownership to the box and must not use an image after replacing it.
            if (this.Image != null)
            {
                this.Image.Dispose();
                this.Image = null;
            }
            this.Image = img;
        }

        /// <summary>
        /// 绘制图像
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
        #endregion

        #region 右键菜单删除印章功能块
        /// <summary>
        /// 右键菜单删除按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (MainForm.Instance != null)
            {
                MainForm.Instance.ClearSealBox();
            }
            else if(TestForm.Instance != null)
            {
                TestForm.Instance.ClearSealBox();
            }
        }
        /// <summary>
        /// 印章容器位置变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SealBox_LocationChanged(object sender, EventArgs e)
        {
            if (MainForm.Instance != null)
            {
                MainForm.Instance.RefreshStampLocation(this.Left, this.Top);
            }
            else if(TestForm.Instance != null)
            {
                // TestForm is given the bottom edge, not the top, as the vertical coordinate,
                // while MainForm gets Left and Top; MainForm wins when both instances exist.
                TestForm.Instance.RefreshStampLocation(this.Left, this.Bottom);
            }
        }
        /// <summary>
        /// 印章容器鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SealBox_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)//左键拖动功能
                {
                    this.Capture = false;
                    // The last argument packs the cursor position with Y in the high 16 bits and X
                    // in the low 16 bits, so a press at X=10, Y=5 gives 0x0005000A.
                    PostMessage((sender as Control).Handle, 0xa1, (IntPtr)2, (IntPtr)((e.Y << 16) | e.X));
                }
                else if (e.Button == MouseButtons.Right)//右键菜单，删除选中印章
                {
                    AttachDeleteMenu();
                }
            }
            catch { }
        }
        /// <summary>
        /// 右键删除印章
        /// </summary>
        private void AttachDeleteMenu()
        {
            try
            {
                // The menu is attached only on the first right click; after that ContextMenuStrip
                // is non-null, so this does nothing and the control's usual right-click handling
                // shows the menu.
                if (this.ContextMenuStrip == null)
                {
                    this.ContextMenuStrip = cmsStampBox;
                    this.ContextMenuStrip.Visible = true;                   
                    return;
                }
            }
            catch { }
        }

        #endregion

        #region 组件释放
        protected override void Dispose(bool disposing)
        {
            // The components container owns cmsStampBox, so disposing the container also disposes
            // the menu.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// 组件初始化
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cmsStampBox = new System.Windows.Forms.ContextMenuStrip(this.components);

            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // cmsStampBox
            // 
            this.cmsStampBox.Name = "cmsStampBox";
            this.cmsStampBox.Size = new System.Drawing.Size(61, 4);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SealBox_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
