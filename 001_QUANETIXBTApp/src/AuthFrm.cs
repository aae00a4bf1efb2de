/*
 * Shows a login dialog with four identity-check tabs: three mobile-scan services and a CA lock
 * page. Choosing a tab calls TaskInit, which stops running pollers, sets AuthTpye and the height,
 * and for a scan tab runs that service's create request on a worker. After a successful create, a
 * dedicated thread polls once a second until the service reports success. Success stores the
 * result in GlobalHelper and reaches ChildValueCallBack on the UI thread, which sets IsOK and
 * closes the dialog. Create responses stay cached in fields, so revisiting a tab reuses its code
 * unless the sasd poll forces a reload.
 */
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.mobileAuth.model;
using QUANETIX.BT.Common.mobileAuth.request.axb;
using QUANETIX.BT.Common.mobileAuth.request.eqianbao;
using QUANETIX.BT.Common.mobileAuth.request.sasd;
using QUANETIX.BT.Common.mobileAuth.response;
using QUANETIX.BT.Common.mobileAuth.response.axb;
using QUANETIX.BT.Common.mobileAuth.response.eqianbao;
using QUANETIX.BT.Common.mobileAuth.response.sasd;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// Callers read IsOK after the dialog closes; Password is filled only when the CA lock tab
    /// reports back.
    /// </summary>
    public class AuthFrm : UIHeaderMainFrame
    {
        /// <summary>
        /// Set by TaskInit from the chosen tab; ChildValueCallBack reads it to decide whether the
        /// returned object is a password.
        /// </summary>
        public AuthTpyeEnum AuthTpye { get; private set; }

        /// <summary>
        /// 是否授权
        /// </summary>
        public bool IsOK { get; private set; } = false;

        /// <summary>
        ///  授权密码
        /// </summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// 线程
        /// </summary>
        public Thread queryLoginTaskThread;

        /// <summary>
        /// Poll thread for the Axb tab; its liveness is also the loop condition inside
        /// QueryLogin4AxbTask, so aborting it ends that loop.
        /// </summary>
        public Thread queryLoginTask4AxbThread;

        /// <summary>
        /// Poll thread for the sasd tab, checked the same way by QueryLogin4SasdTask and replaced
        /// on every reload.
        /// </summary>
        public Thread queryLoginTask4SasdThread;

        /// <summary>
        /// Supplies the header icons; only image 0 is used, on the first node.
        /// </summary>
        private System.Windows.Forms.ImageList headerImageList;

        /// <summary>
        /// Owns the image list and is released in Dispose.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Scan pages that show each service's code image and scan mode once its create request
        /// succeeds.
        /// </summary>
        MobilePage mobilePage = null;
        MobilePage mobile4AxbPage = null;
        MobilePage mobile4SasdPage = null;

        /// <summary>
        /// Cached create responses: a non-null value makes the matching Create method return at
        /// once, and the value is passed to the poll thread as its start argument.
        /// </summary>
        QUANETIX.BT.Common.mobileAuth.response.eqianbao.CreateLoginTaskResponse createLoginTaskResponse = null;                 // 登录弹框-响应数据
        QUANETIX.BT.Common.mobileAuth.response.axb.CreateLoginTaskResponse createLoginTask4AxbResponse = null;                 // 登录弹框-响应数据
        QUANETIX.BT.Common.mobileAuth.response.sasd.CreateLoginTaskResponse createLoginTask4SasdResponse = null;                 // 登录弹框-响应数据

        /// <summary>
        /// 构造函数
        /// </summary>
        public AuthFrm(bool isHfzx)
        {
            // Must run first, because it creates the header nodes that the index calls below read.
            InitializeComponent();
            this.RectColor = StyleHelper.FormTitleColor;

            // Starting height suits the CA lock tab; TaskInit switches to 350 for the scan tabs.
            this.Height = 256;

            Header.TabControl = this.MainTabControl;

            //安签宝
            mobile4AxbPage = new MobilePage(AuthTpyeEnum.Axb);
            // The page indices 1001 to 1004 are the values TaskInit switches on and must match the
            // node mapping below.
            this.AddPage(mobile4AxbPage, 1001);
            //e签宝
            mobilePage = new MobilePage(AuthTpyeEnum.Eqianbao);
            this.AddPage(mobilePage, 1002);
            //数信签
            mobile4SasdPage = new MobilePage(AuthTpyeEnum.Sasd);
            this.AddPage(mobile4SasdPage, 1003); 
            //CA锁
            AhcaPage pageAhca = new AhcaPage(this);
            // The CA page reports its result through this event; its object becomes Password when
            // the CA tab is active.
            pageAhca.ChildValueEvent += (bool isOK, object password) => ChildValueCallBack(isOK, password);
            this.AddPage(pageAhca, 1004);

            // Node order follows the tab text in InitializeComponent: node 0 maps to 1001 (Axb),
            // node 1 to 1002, node 2 to 1003, node 3 to 1004 (CA lock).
            Header.SetNodePageIndex(Header.Nodes[0], 1001);
            Header.SetNodePageIndex(Header.Nodes[1], 1002);
            Header.SetNodePageIndex(Header.Nodes[2], 1003);
            Header.SetNodePageIndex(Header.Nodes[3], 1004);

            // Only the first node gets an icon, image 0 from headerImageList.
            Header.SetNodeImageIndex(Header.Nodes[0], 0);
            Header.SelectedIndex = 0;
        }

        /// <summary>
        /// Common exit for every successful path: the CA page event and TaskCallBack both land
        /// here, and the close raises FormClosing, which aborts the pollers.
        /// </summary>
        private void ChildValueCallBack(bool isOK, object obj)
        {
            IsOK = isOK;
            switch (AuthTpye)
            {
                case AuthTpyeEnum.Ahca:
                    // Only the CA lock tab returns a value; a null object gives a null Password.
                    Password = obj?.ToString();
                    break;
                case AuthTpyeEnum.Eqianbao:
                    break;
                case AuthTpyeEnum.Axb:
                    break;
                case AuthTpyeEnum.Sasd:
                    break;
                case AuthTpyeEnum.None:
                    break;
            }
            this.Close();
        }

        /// <summary>
        /// 导航被点击
        /// </summary>
        /// <param name="node"></param>
        /// <param name="menuIndex"></param>
        /// <param name="pageIndex"></param>
        private void Header_NodeMouseClick(TreeNode node, int menuIndex, int pageIndex)
        {
            // Each header click reruns setup for the clicked page.
            TaskInit(pageIndex);
        }

        /// <summary>
        /// 任务初始化
        /// </summary>
        /// <param name="pageIndex"></param>
        public void TaskInit(int pageIndex)
        {
            // Closes any wait indicator a previous create left open, then aborts all three pollers
            // so only the newly chosen tab can be polled.
            WaitHelper.Close();
            this.queryLoginTaskThread?.Abort();
            this.queryLoginTask4AxbThread?.Abort();
            this.queryLoginTask4SasdThread?.Abort();
            switch (pageIndex)
            {
                case 1002:
                    this.AuthTpye = AuthTpyeEnum.Eqianbao;
                    this.Height = 350;

                    // The create request runs off the UI thread. Polling starts only after a
                    // successful create response, on the UI thread, and only while this tab is
                    // still the one shown (a tab change or closing meanwhile has stopped the pollers).
                    Task.Run(() =>
                    {
                        CreateLoginTask();
                        this.Invoke(new Action(() =>
                        {
                            if (createLoginTaskResponse?.success == true && this.AuthTpye == AuthTpyeEnum.Eqianbao && this.Visible)
                            {
                                this.queryLoginTaskThread = new Thread(new ParameterizedThreadStart(QueryLoginTask));
                                this.queryLoginTaskThread.Start(createLoginTaskResponse);
                            }
                        }));
                    });
                    break;
                // The CA lock tab starts no network task; its page reports back through
                // ChildValueEvent.
                case 1004:
                    this.AuthTpye = AuthTpyeEnum.Ahca;
                    this.Height = 256;
                    break;
                case 1001:
                    this.AuthTpye = AuthTpyeEnum.Axb;
                    this.Height = 350;

                    // Same create-then-poll pattern as the e签宝 case, gated on AuthTpye still being
                    // Axb.
                    Task.Run(() =>
                    {
                        CreateLoginTask4Axb();
                        this.Invoke(new Action(() =>
                        {
                            if (createLoginTask4AxbResponse?.success == true && this.AuthTpye == AuthTpyeEnum.Axb && this.Visible)
                            {
                                this.queryLoginTask4AxbThread = new Thread(new ParameterizedThreadStart(QueryLogin4AxbTask));
                                this.queryLoginTask4AxbThread.Start(createLoginTask4AxbResponse);
                            }
                        }));
                    });
                    break;
                case 1003:
                    this.AuthTpye = AuthTpyeEnum.Sasd;
                    this.Height = 350;

                    // Same pattern again for sasd; TaskCallBack4Reload re-enters here after
                    // clearing the cached response.
                    Task.Run(() =>
                    {
                        CreateLoginTask4Sasd();
                        this.Invoke(new Action(() =>
                        {
                            if (createLoginTask4SasdResponse?.success == true && this.AuthTpye == AuthTpyeEnum.Sasd && this.Visible)
                            {
                                this.queryLoginTask4SasdThread = new Thread(new ParameterizedThreadStart(QueryLogin4SasdTask));
                                this.queryLoginTask4SasdThread.Start(createLoginTask4SasdResponse);
                            }
                        }));
                    });
                    break;
            }
        }
        /// <summary>
        /// 创建登录任务
        /// </summary>
        private void CreateLoginTask()
        {
            // Any response, success or failure, is cached, so returning to this tab shows the same
            // code without a new request; if Execute throws, the field stays null and the next
            // visit retries.
            if (createLoginTaskResponse != null) return;

            try
            {
                // The wait indicator is closed on both the normal and the exception path.
                WaitHelper.Show("加载中，请稍候...");
                var obj = new QUANETIX.BT.Common.mobileAuth.request.eqianbao.CreateLoginTask(1, "123456");
                createLoginTaskResponse = obj.Build().Execute();
                WaitHelper.Close();
                if (createLoginTaskResponse.success)
                {
                    TaskData datas = createLoginTaskResponse.result;
                    // Turns the base64 data URI into an image file and hands the result to the
                    // page together with the scan mode.
                    this.mobilePage.Image = Util.SaveDataUriAsImageFile(datas.base64);
                    this.mobilePage.ScanMode = datas.scanMode;
                }
                else
                {
                    // On failure the message is shown and the dialog closes with IsOK still false,
                    // both on the dialog's thread (this runs on a worker).
                    this.Invoke(new Action(() =>
                    {
                        UIMessageDialog.ShowInfoDialog(this, createLoginTaskResponse.message, this.Style);
                        this.Close();
                    }));
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                // On an exception the dialog stays open; only the message is shown, and no poll
                // starts because the response is not successful.
                this.Invoke(new Action(() => UIMessageDialog.ShowInfoDialog(this, ex.Message, this.Style)));
            }
        }

        /// <summary>
        /// 开始查询资料上传状态
        /// </summary>
        /// <param name="createLoginTaskData"></param>
        private void QueryLoginTask(object createLoginTaskData)
        {
            // The argument is the create response captured when the thread started.
            var createLoginTaskResponse = createLoginTaskData as QUANETIX.BT.Common.mobileAuth.response.eqianbao.CreateLoginTaskResponse;

            // Loops while the thread stored in the field is alive; aborting it from TaskInit or
            // FormClosing ends polling.
            while (queryLoginTaskThread?.IsAlive == true)
            {
                // A new request is built each round from the same taskId.
                var request = new QUANETIX.BT.Common.mobileAuth.request.eqianbao.QueryLoginTask(createLoginTaskResponse.result.taskId);
                var response = request.Build().Poll("e签盾-登录");
                if (response?.success == true) // null: the poll failed, asked again after the pause
                {
                    // The result is published before TaskCallBack closes the dialog, so callers
                    // can read it once IsOK is true.
                    GlobalHelper.QueryLoginTaskData = response.result;
                    LogManager.Instance.Info($"e签盾-登录：{JSONHelper.EntityToJSON(response)}");
                    // 验证通过，登录成功
                    this.Invoke(new DelegateTask(TaskCallBack));
                    break;
                }
                // One second between rounds, with no upper limit, so polling lasts until success
                // or abort.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 创建登录任务
        /// </summary>
        private void CreateLoginTask4Axb()
        {
            // Same caching rule as CreateLoginTask: a stored response skips the request.
            if (createLoginTask4AxbResponse != null) return;

            try
            {
                WaitHelper.Show("加载中，请稍候...");
                var obj = new QUANETIX.BT.Common.mobileAuth.request.axb.CreateLoginTask();
                createLoginTask4AxbResponse = obj.Build().Execute();
                WaitHelper.Close();
                if (createLoginTask4AxbResponse.success)
                {
                    CreateLoginData datas = createLoginTask4AxbResponse.result;
                    this.mobile4AxbPage.Image = Util.SaveDataUriAsImageFile(datas.image);
                    this.mobile4AxbPage.ScanMode = datas.scanMode;
                    // The request object's ywUuid is published to GlobalHelper along with the
                    // successful create.
                    GlobalHelper.YwUuid4Axb = obj.ywUuid;
                }
                else
                {
                    this.Invoke(new Action(() =>
                    {
                        UIMessageDialog.ShowInfoDialog(this, createLoginTask4AxbResponse.message, this.Style);
                        this.Close();
                    }));
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                // An exception leaves the dialog open with only a message.
                this.Invoke(new Action(() => UIMessageDialog.ShowInfoDialog(this, ex.Message, this.Style)));
            }

        }

        /// <summary>
        /// 开始查询资料上传状态
        /// </summary>
        /// <param name="createLoginTaskData"></param>
        private void QueryLogin4AxbTask(object createLoginTaskData)
        {
            // Cast back from the thread start argument; the qcid below comes from it.
            var createLoginTaskResponse = createLoginTaskData as QUANETIX.BT.Common.mobileAuth.response.axb.CreateLoginTaskResponse;

            while (this.queryLoginTask4AxbThread?.IsAlive == true)
            {
                // Axb polls by qcid, e签宝 by taskId, sasd by obvavanUuid.
                var request = new QUANETIX.BT.Common.mobileAuth.request.axb.QueryLoginTask(createLoginTaskResponse.result.qcid);
                // A null or unsuccessful response simply waits for the next round.
                var response = request.Build().Poll("安信标-登录");
                if (response?.success == true) // null: the poll failed, asked again after the pause
                {
                    GlobalHelper.QueryLoginData4Axb = response.result;
                    LogManager.Instance.Info($"安信标-登录：{JSONHelper.EntityToJSON(response)}");
                    // 验证通过，登录成功
                    this.Invoke(new DelegateTask(TaskCallBack));
                    break;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 创建登录任务
        /// </summary>
        private void CreateLoginTask4Sasd()
        {
            // Cleared only by TaskCallBack4Reload, which forces a new create.
            if (createLoginTask4SasdResponse != null) return;

            try
            {
                WaitHelper.Show("加载中，请稍候...");
                var obj = new QUANETIX.BT.Common.mobileAuth.request.sasd.CreateLoginTask();
                createLoginTask4SasdResponse = obj.Build().Execute();
                WaitHelper.Close();
                if (createLoginTask4SasdResponse.success)
                {
                    TaskData4Sasd datas = createLoginTask4SasdResponse.result;
                    // The sasd response carries its image in base64, like e签宝.
                    this.mobile4SasdPage.Image = Util.SaveDataUriAsImageFile(datas.base64);
                    this.mobile4SasdPage.ScanMode = datas.scanMode;
                }
                else
                {
                    this.Invoke(new Action(() =>
                    {
                        UIMessageDialog.ShowInfoDialog(this, createLoginTask4SasdResponse.message, this.Style);
                        this.Close();
                    }));
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                // An exception leaves the dialog open with only a message.
                this.Invoke(new Action(() => UIMessageDialog.ShowInfoDialog(this, ex.Message, this.Style)));
            }

        }

        /// <summary>
        /// 开始查询资料上传状态
        /// </summary>
        /// <param name="createLoginTaskData"></param>
        private void QueryLogin4SasdTask(object createLoginTaskData)
        {
            // Cast back from the thread start argument; obvavanUuid below comes from it.
            var createLoginTaskResponse = createLoginTaskData as QUANETIX.BT.Common.mobileAuth.response.sasd.CreateLoginTaskResponse;

            while (this.queryLoginTask4SasdThread?.IsAlive == true)
            {
                var request = new QUANETIX.BT.Common.mobileAuth.request.sasd.QueryTask(createLoginTaskResponse.result.obvavanUuid);
                var response = request.Build().Poll("数安时代-登录");
                // Unlike the other pollers, this also needs a non-null result, because its
                // taskStatus picks the outcome.
                if (response?.success == true && response.result != null)
                {
                    LogManager.Instance.Info($"数安时代-登录：{JSONHelper.EntityToJSON(response)}");
                    // 验证通过，登录成功
                    if (response.result.taskStatus == "2")
                    {
                        // Only status "2" is stored as the login result and closes the dialog; any
                        // other status in a successful response goes to TaskCallBack4Reload.
                        GlobalHelper.QueryLoginTaskData4ASasd = response.result;
                        this.Invoke(new DelegateTask(TaskCallBack));
                    }
                    else
                    {
                        this.Invoke(new DelegateTask(TaskCallBack4Reload));
                    }
                    // Both outcomes end this loop; a reload starts a fresh poll thread through
                    // TaskInit.
                    break;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Signature used with Invoke so the callbacks run on the dialog's thread.
        /// </summary>
        public delegate void DelegateTask();
        /// <summary>
        /// Reports success with no value, which sets IsOK and closes the dialog.
        /// </summary>
        public void TaskCallBack()
        {
            this.ChildValueCallBack(true, null);
        }

        public void TaskCallBack4Reload()
        {
            // Clearing the cache makes CreateLoginTask4Sasd request a new task and image instead
            // of returning early.
            createLoginTask4SasdResponse = null;
            // Reruns the sasd setup, which aborts the pollers and starts a new create-then-poll
            // cycle.
            this.TaskInit(1003);
        }

        /// <summary>
        /// Stops all pollers whenever the dialog closes, whether on success, after a failure
        /// message or by the user.
        /// </summary>
        private void AuthFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.queryLoginTaskThread?.Abort();
            this.queryLoginTask4AxbThread?.Abort();
            this.queryLoginTask4SasdThread?.Abort();
        }

        /// <summary>
        /// Releases the designer container holding the image list before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four header nodes in tab order, wires the click handler that drives TaskInit,
        /// and hooks FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("安签宝");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("e签盾");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("数信签");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("CA锁");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthFrm));
            this.headerImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // Header
            // 
            this.Header.BackColor = System.Drawing.Color.White;
            this.Header.ImageList = this.headerImageList;
            this.Header.MenuStyle = QUANETIX.UI.UIMenuStyle.Custom;
            this.Header.NodeAlignment = System.Drawing.StringAlignment.Center;
            treeNode1.Name = "节点0";
            treeNode1.Text = "安签宝";
            treeNode2.Name = "节点1";
            treeNode2.Text = "e签盾";
            treeNode3.Name = "节点2";
            treeNode3.Text = "数信签";
            treeNode4.Name = "节点3";
            treeNode4.Text = "CA锁";
            this.Header.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4});
            this.Header.NodeSize = new System.Drawing.Size(80, 45);
            this.Header.Size = new System.Drawing.Size(420, 41);
            this.Header.Style = QUANETIX.UI.UIStyle.Custom;
            this.Header.NodeMouseClick += new QUANETIX.UI.UINavBar.OnNodeMouseClick(this.Header_NodeMouseClick);
            // 
            // headerImageList
            // 
            this.headerImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("headerImageList.ImageStream")));
            this.headerImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.headerImageList.Images.SetKeyName(0, "推荐.png");
            // 
            // AuthFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 350);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthFrm";
            this.RectColor = System.Drawing.Color.FromArgb(44, 155, 255);
            this.ShowInTaskbar = false;
            this.ShowRadius = false;
            this.ShowRect = false;
            this.ShowShadow = true;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "身份认证";
            this.TitleForeColor = System.Drawing.Color.FromArgb(59, 59, 59);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AuthFrm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
