using System.Drawing;
using System.Windows.Forms;

namespace CalbeDor
{
    /// <summary>
    /// 用户列表项: one 25-pixel row of UserItemList showing a user's name.
    /// </summary>
    public class UserSelectItem : UserControl
    {
        private readonly string m_itemName;
        private readonly Label m_label = new Label();

        public UserSelectItem(string itemName)
        {
            m_itemName = itemName;
            m_label.Text = itemName;
            m_label.Dock = DockStyle.Fill;
            m_label.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(m_label);
            this.Size = new Size(102, 25);
            SetItemSelect(false);
        }

        public string GetItemName()
        {
            return m_itemName;
        }

        public void SetItemSelect(bool select)
        {
            this.BackColor = select ? SystemColors.Highlight : Color.LightGray;
            m_label.ForeColor = select ? SystemColors.HighlightText : SystemColors.ControlText;
        }

        /// <summary>
        /// The rows stand for the kinds of user in the order listed: a row's type is its place in
        /// the list, counted from 1 (0 stays "none", as UserItemList gives with nothing selected).
        /// </summary>
        public int GetUserType()
        {
            return this.Parent == null ? 0 : this.Parent.Controls.IndexOf(this) + 1;
        }
    }
}
