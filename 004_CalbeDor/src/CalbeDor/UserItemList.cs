/*
 * A user control that shows one UserSelectItem per user name, stacked top to bottom 25 pixels
 * apart, and remembers one selected item. Each item lives both in the control's Controls
 * collection and in ListItem. Every add and delete touches both so they stay in step. LayoutItems
 * walks Controls by index to place the children. Selection is looked up by item name, and
 * GetUserType reads the user type of the remembered item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalbeDor
{
    /// <summary>
    /// 用户列表面板
    /// </summary>
    public class UserItemList : UserControl
    {
        /// <summary>
        /// 当前选择的项目
        /// </summary>
        private UserSelectItem m_selectItem;

        /// <summary>
        /// 列表项目
        /// </summary>
        private List<UserSelectItem> ListItem;

        /// <summary>
        /// 必需的设计器变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserItemList()
        {
            // The list is created before InitializeComponent so that it exists before any designer
            // code runs.
            ListItem = new List<UserSelectItem>();
            InitializeComponent();
        }

        /// <summary>
        /// 添加列表项
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(UserSelectItem item)
        {
            // No relayout happens here, so a single added item keeps its own Location until the
            // next LayoutItems. AddItems lays out once after adding them all.
            this.Controls.Add(item);
            ListItem.Add(item);
        }

        /// <summary>
        /// 排列列表项
        /// </summary>
        private void LayoutItems()
        {
            int len = this.Controls.Count;
            int x = 0;
            int y = 0;
            int dy = 25;
            for (int i = 0; i < len; ++i)
            {
                // Every child control must be a UserSelectItem: for any other control `as` yields
                // null and the next line throws NullReferenceException.
                UserSelectItem item = this.Controls[i] as UserSelectItem;
                // Row i sits at y = 25*i. For example, the fourth item (i = 3) goes to (0, 75).
                y = dy * i;
                item.Location = new Point(x, y);
            }
        }

        /// <summary>
        /// 加载列表
        /// </summary>
        /// <param name="listName"></param>
        public void AddItems(List<String> listName)
        {
            ListItem.Clear();
            // Both collections are cleared together. Controls.Clear detaches the old children but
            // does not dispose them.
            this.Controls.Clear();

            foreach (String userName in listName)
            {
                AddItem(new UserSelectItem(userName));
            }
            LayoutItems();
        }

        /// <summary>
        /// 删除列表项
        /// </summary>
        /// <param name="item"></param>
        public void DeleteItem(UserSelectItem item)
        {
            this.Controls.Remove(item);
            ListItem.Remove(item);
            LayoutItems();
        }

        /// <summary>
        /// 删除列表项
        /// </summary>
        /// <param name="name"></param>
        public void DeleteItem(String name)
        {
            int pos = 0;
            // pos counts the items before the first name match. With no match it ends equal to
            // ListItem.Count and nothing is removed. Only the first of several equal names goes.
            foreach (UserSelectItem item in ListItem)
            {
                if (item.GetItemName() == name)
                {
                    this.Controls.Remove(item);
                    break;
                }
                pos++;
            }
            if (pos < ListItem.Count)
            {
                // Removal from ListItem waits until after the foreach, because changing a List
                // while enumerating it throws InvalidOperationException. For names a, b, c,
                // deleting "b" leaves pos = 1 and RemoveAt(1).
                ListItem.RemoveAt(pos);
            }
            LayoutItems();
        }

        /// <summary>
        /// 设定选择的列表项
        /// </summary>
        /// <param name="itemName"></param>
        public void SetSelectItem(string itemName)
        {
            // When names repeat, the last match becomes the selection. With no match, every item
            // is deselected and m_selectItem keeps its earlier value. The match is only recorded
            // here: SetItemSelect(true) on it is done by ShowSelectItem.
            foreach (UserSelectItem item in ListItem)
            {
                if (item.GetItemName() == itemName)
                {
                    m_selectItem = item;
                }
                else
                {
                    item.SetItemSelect(false);
                }
            }
        }

        /// <summary>
        /// 显示选中条目
        /// </summary>
        private void ShowSelectItem()
        {
            if (m_selectItem != null)
            {
                m_selectItem.SetItemSelect(true);
            }
        }

        /// <summary>
        /// 获取用户类型
        /// </summary>
        /// <returns></returns>
        public int GetUserType()
        {
            // 0 is the answer whenever nothing has been selected yet.
            if (m_selectItem == null)
            {
                return 0;
            }
            return m_selectItem.GetUserType();
        }

        private void UserItemList_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器初始化
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.Name = "UserItemList";
            this.Size = new System.Drawing.Size(102, 130);
            this.MouseLeave += new System.EventHandler(this.UserItemList_MouseLeave);
            this.ResumeLayout(false);
        }
    }
}
