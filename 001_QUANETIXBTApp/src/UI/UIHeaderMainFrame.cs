using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A form whose pages are chosen from a navigation bar (Header) under the title bar; the pages
    /// sit in MainTabControl, whose own tabs are hidden.
    /// </summary>
    public class UIHeaderMainFrame : UIForm
    {
        public UIHeaderMainFrame()
        {
            MainTabControl = new TabControl { Dock = DockStyle.Fill, Appearance = TabAppearance.FlatButtons, ItemSize = new Size(0, 1), SizeMode = TabSizeMode.Fixed };
            Header = new UINavBar { Dock = DockStyle.Top, Height = 40 };
            Controls.Add(MainTabControl);
            Controls.Add(Header);
        }

        public UINavBar Header { get; }
        public TabControl MainTabControl { get; }

        /// <summary>
        /// The pages are forms of their own: a modal run (Mono's) disables every other open form,
        /// these pages too, so they are enabled again once this form shows.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            foreach (TabPage tab in MainTabControl.TabPages)
                foreach (Control page in tab.Controls)
                    page.Enabled = true;
        }

        /// <summary>The pages go with the form: closed (a dialog is only hidden), it disposes them.</summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            foreach (TabPage tab in MainTabControl.TabPages)
                foreach (Control page in tab.Controls.Cast<Control>().ToArray())
                    page.Dispose();
        }

        /// <summary>Adds a page, shown when a Header node with this page index is selected.</summary>
        public void AddPage(UIPage page, int pageIndex)
        {
            var tab = new TabPage(page.Text) { Tag = pageIndex };
            page.Dock = DockStyle.Fill;
            tab.Controls.Add(page);
            MainTabControl.TabPages.Add(tab);
            page.Show();
        }
    }

    /// <summary>
    /// A horizontal bar of nodes (NodeSize each, placed by NodeAlignment, with their ImageList
    /// image). Selecting a node, by a click or through SelectedIndex, underlines it, shows the
    /// TabControl page of its page index and raises NodeMouseClick.
    /// </summary>
    public class UINavBar : Control
    {
        public delegate void OnNodeMouseClick(TreeNode node, int menuIndex, int pageIndex);

        public event OnNodeMouseClick NodeMouseClick;

        private readonly TreeNode _root = new TreeNode();
        private int _selectedIndex = -1;

        public UINavBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public TreeNodeCollection Nodes => _root.Nodes;
        public ImageList ImageList { get; set; }
        public UIMenuStyle MenuStyle { get; set; }
        public UIStyle Style { get; set; }
        public StringAlignment NodeAlignment { get; set; }
        public Size NodeSize { get; set; } = new Size(100, 45);
        public TabControl TabControl { get; set; }

        public void SetNodePageIndex(TreeNode node, int pageIndex) => node.Tag = pageIndex;

        public void SetNodeImageIndex(TreeNode node, int imageIndex) => node.ImageIndex = imageIndex;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                Invalidate();
                TreeNode node = Nodes[value];
                int pageIndex = node.Tag is int index ? index : value;
                if (TabControl != null)
                    foreach (TabPage tab in TabControl.TabPages)
                        if (Equals(tab.Tag, pageIndex))
                            TabControl.SelectedTab = tab;
                NodeMouseClick?.Invoke(node, value, pageIndex);
            }
        }

        private int FirstNodeX => NodeAlignment == StringAlignment.Center ? (Width - Nodes.Count * NodeSize.Width) / 2
            : NodeAlignment == StringAlignment.Far ? Width - Nodes.Count * NodeSize.Width : 0;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < Nodes.Count; i++)
            {
                var rect = new Rectangle(FirstNodeX + i * NodeSize.Width, 0, NodeSize.Width, Height);
                TreeNode node = Nodes[i];
                if (ImageList != null && node.ImageIndex >= 0 && node.ImageIndex < ImageList.Images.Count)
                    e.Graphics.DrawImage(ImageList.Images[node.ImageIndex], rect.X + 2, rect.Y + 2);
                TextRenderer.DrawText(e.Graphics, node.Text, Font, rect, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                if (i == _selectedIndex)
                    using (var brush = new SolidBrush(SystemColors.Highlight))
                        e.Graphics.FillRectangle(brush, rect.X, rect.Bottom - 3, rect.Width, 3);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int offset = e.X - FirstNodeX;
            if (offset >= 0 && offset / NodeSize.Width < Nodes.Count)
                SelectedIndex = offset / NodeSize.Width;
        }
    }
}
