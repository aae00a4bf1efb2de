/*
 * Builds the scoring index menu from a dictionary that maps review items to their scoring points.
 * Setting Menus disposes the old rows, then adds one UcParentPanel per key, each holding one
 * UcSubPanel per node filled from that node's page values. Each sub-panel's Changed is forwarded
 * as ExecView along with its parent's and its own title and ID. A listener therefore handles every
 * row through one event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUANETIX.BT.Framework;

namespace QUANETIX.BT.App.ExpandablePanel
{
    /// <summary>
    /// The scoring index menu: a review item (UcParentPanel) for each key of Menus, listing its
    /// scoring points (UcSubPanel) with their page ranges. Each edit or button of a point raises
    /// ExecView with the point's values.
    /// </summary>
    public class UcNavMenu : UserControl
    {
        private Dictionary<FileDirectory, List<Node>> menus;

        public FlowLayoutPanel FlowLayoutPanel1;

        public delegate void EventHandler(string parentTitle, string parentID, string subTitle, string subID, PanelInfo panelInfo, EventTypeEnum eventType);

        public event EventHandler ExecView;

        public UcNavMenu()
        {
            // Top-down without wrapping stacks the review items in a single scrolling column.
            FlowLayoutPanel1 = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            Controls.Add(FlowLayoutPanel1);
        }

        public Dictionary<FileDirectory, List<Node>> Menus
        {
            get => menus;
            set
            {
                menus = value;
                // The controls are copied to a list first, because disposing a control removes it
                // from the collection being walked.
                foreach (Control old in FlowLayoutPanel1.Controls.Cast<Control>().ToList())
                    old.Dispose();
                // Setting null empties the menu.
                foreach (KeyValuePair<FileDirectory, List<Node>> menu in menus ?? new Dictionary<FileDirectory, List<Node>>())
                {
                    var parent = new UcParentPanel { ID = menu.Key.ID };
                    foreach (Node node in menu.Value)
                    {
                        var sub = new UcSubPanel { Title = node.Text, ID = node.ID };
                        sub.ucPanel1.txtStartPage.Text = node.StartPage;
                        sub.ucPanel1.txtEndPage.Text = node.EndPage;
                        sub.ucPanel1.chkPageIndex.Checked = node.NoPageIndex;
                        // The handler is hooked only after the page values are set, so filling the
                        // row raises no ExecView. It reads the sub-panel's current values when it
                        // fires, not the node's.
                        sub.Changed += type => ExecView?.Invoke(parent.Title, parent.ID, sub.Title, sub.ID, sub.PanelInfo, type);
                        parent.Controls.Add(sub);
                    }
                    // Title is set after the sub-panels are added because its setter checks them
                    // to choose the fold arrow.
                    parent.Title = menu.Key.Text;
                    FlowLayoutPanel1.Controls.Add(parent);
                }
            }
        }
    }
}
