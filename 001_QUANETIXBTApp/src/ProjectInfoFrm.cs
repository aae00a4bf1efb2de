/*
 * Builds a project information page with two groups of labelled fields taken from the
 * configuration. The "zb" items are shown read-only when the page is constructed. The "tb" items
 * are built later, when ParentDataChanged targets this page's index. Both item lists are stored in
 * GlobalHelper, and edits flow back through UpdateTbItemsByToken. InitData must set
 * GlobalHelper.TbItems before ParentDataChanged reads it.
 */
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public partial class ProjectInfoFrm : UIPage
    {
        /// <summary>
        /// Because this field is static, every instance shares it and each new page replaces the
        /// value the others read.
        /// </summary>
        public static Configuration _configuration;
        private bool _isExistBill = false;
        public ProjectInfoFrm(Configuration configuration)
        {
            InitializeComponent();
            _configuration = configuration;
            // Read only once here, so a later change to GlobalHelper.IsExistBill has no effect on
            // the fields this page builds, including those made in ParentDataChanged.
            _isExistBill = GlobalHelper.IsExistBill;
            InitData();
        }
        private void InitData()
        {
            var items = _configuration.Summarys.SummaryTitleList;

            zbPanel.Controls.Clear();
            //招标部分
            var zbType = items.Where(m => m.Token == "zb").FirstOrDefault();
            GlobalHelper.ZbItems = zbType.SummaryItemList[0]?.SummaryItemList;
            // Items are added in reverse because each new control docked to the top lands above
            // those added before, so the fields end up shown top to bottom in list order.
            foreach (var item in GlobalHelper.ZbItems.ToArray().Reverse())
            {
                item.IsReadOnly = "1";
                item.Required = "0";
                zbPanel.Controls.Add(GetLabelInput(item));
            }

            //投标部分
            var tbType = items.Where(m => m.Token == "tb").FirstOrDefault();
            GlobalHelper.TbItems = tbType.SummaryItemList[0]?.SummaryItemList;
        }
        #region 事件
        internal void ParentDataChanged(TreeNode node,int pageIndex)
        {
            // Only the page whose PageIndex matches the given index rebuilds its tender fields;
            // other pages ignore the call.
            if (PageIndex==pageIndex)
            {
                // The fields shown before are let go with their handles.
                foreach (Control old in tbPanel.Controls.Cast<Control>().ToList())
                    old.Dispose();
                tbPanel.Controls.Clear();
                //投标部分
                foreach (var item in GlobalHelper.TbItems.ToArray().Reverse())
                {
                    item.IsReadOnly = "0";
                    tbPanel.Controls.Add(GetLabelInput(item));
                }
            }
        }
        private LabelInputControl GetLabelInput(SummaryItem item)
        {
            var labelinput = new LabelInputControl(item);
            labelinput.Dock = DockStyle.Top;
            labelinput.Height = 17;
            labelinput.TextChangedEvent += TextChangedEvent;
            // When a bill exists, the bid price field cannot be typed into, and entering it shows
            // a tip instead.
            if (_isExistBill&& item.Token == "TB_PRJ_TBBJY")
            {
                labelinput.txtVale.ReadOnly = true;
                labelinput.txtVale.Enter += TBBJEnter;
            }
            if (item.Kind == "number")
            {
                labelinput.txtVale.KeyPress += new KeyPressEventHandler(txtVale_KeyPress);
            }
            return labelinput;
        }

        private void TBBJEnter(object sender, EventArgs e)
        {
            UIMessageTip.Show("投标报价不可手动填写，导入工程量投标报价后自动回显");
        }

        private void txtVale_KeyPress(object sender, KeyPressEventArgs e)
        {
            //判断是不是数字和小数点  
            if (Char.IsDigit(e.KeyChar) || e.KeyChar == (char)Keys.Back || e.KeyChar == '.')
            {
                // Digits, backspace and the decimal point pass through; any other character is
                // swallowed.
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void TextChangedEvent(object sender, EventArgs e)
        {
            var option = (LabelInputControl)sender;
            // The text box Name serves as the item token, so the edited value is written back to
            // the tender item with that token.
            var token = option.txtVale.Name;
            var val = option.txtVale.Text;
            GlobalHelper.UpdateTbItemsByToken(token, val);
        }
        #endregion
    }
}
