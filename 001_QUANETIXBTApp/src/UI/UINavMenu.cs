using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>The menu entry of a node, handed to MenuItemClick.</summary>
    public class NavMenuItem
    {
    }

    /// <summary>
    /// A tree used as a menu. Selecting a node raises MenuItemClick with the node's index among its
    /// siblings as page index; a click on a parent opens or closes it (with ShowOneNode its open
    /// siblings close). Owner-drawn, it fills rows with FillColor, HoverColor or SelectedColor and,
    /// with ShowTips, writes a node's tip text at the right in TipsColor.
    /// </summary>
    public class UINavMenu : TreeView
    {
        public delegate void OnMenuItemClick(TreeNode node, NavMenuItem item, int pageIndex);

        public event OnMenuItemClick MenuItemClick;

        private readonly Dictionary<TreeNode, string> _tips = new Dictionary<TreeNode, string>();
        private TreeNode _hover;

        public UIStyle Style { get; set; }
        public UIMenuStyle MenuStyle { get; set; }
        public Color FillColor { get => BackColor; set => BackColor = value; }
        public Color HoverColor { get; set; } = Color.Gainsboro;
        public Color SelectedColor { get; set; } = Color.LightSteelBlue;
        public Color TipsColor { get; set; } = Color.Red;
        public bool ShowOneNode { get; set; }
        public bool ShowTips { get; set; }

        public void SetNodeTipsText(TreeNode node, string text)
        {
            if (node == null)
                return;
            _tips[node] = text;
            Invalidate();
        }

        /// <summary>Selects the first node, raising MenuItemClick even when it is already selected.</summary>
        public void SelectFirst()
        {
            if (Nodes.Count == 0)
                return;
            if (SelectedNode == Nodes[0])
                OnAfterSelect(new TreeViewEventArgs(Nodes[0]));
            else
                SelectedNode = Nodes[0];
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            MenuItemClick?.Invoke(e.Node, new NavMenuItem(), e.Node.Index);
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (e.Node.Nodes.Count > 0)
                e.Node.Toggle();
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            if (ShowOneNode)
                foreach (TreeNode sibling in e.Node.Parent?.Nodes ?? Nodes)
                    if (sibling != e.Node)
                        sibling.Collapse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TreeNode node = GetNodeAt(e.Location);
            if (node != _hover)
            {
                _hover = node;
                Invalidate();
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            var row = new Rectangle(0, e.Bounds.Y, ClientSize.Width, e.Bounds.Height);
            using (var brush = new SolidBrush(e.Node == SelectedNode ? SelectedColor : e.Node == _hover ? HoverColor : FillColor))
                e.Graphics.FillRectangle(brush, row);
            string arrow = e.Node.Nodes.Count == 0 ? "" : e.Node.IsExpanded ? "▾ " : "▸ ";
            var text = new Rectangle(10 + e.Node.Level * Indent, row.Y, row.Width - 40, row.Height);
            TextRenderer.DrawText(e.Graphics, arrow + e.Node.Text, Font, text, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (ShowTips && _tips.TryGetValue(e.Node, out string tip))
                TextRenderer.DrawText(e.Graphics, tip, Font, new Rectangle(row.X, row.Y, row.Width - 10, row.Height), TipsColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }
    }
}
