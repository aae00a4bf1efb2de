/*
 * A foldable group: a header label followed by the scoring-point panels the owner adds to
 * Controls. A click on the header sets every sub-panel to the opposite of the first one's
 * visibility. It then redraws the header's arrow by setting Title again.
 */
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUANETIX.BT.App.ExpandablePanel
{
    /// <summary>A review item (评审项): a header over its scoring points (SubPanels); a click on the header folds or unfolds them.</summary>
    public class UcParentPanel : FlowLayoutPanel
    {
        private readonly Label header;
        private string title;

        public UcParentPanel()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoSize = true;
            Margin = new Padding(0);
            header = new Label { Size = new Size(320, 32), Margin = new Padding(0), TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.FromArgb(244, 244, 244), Font = new Font("微软雅黑", 10F, FontStyle.Bold), Cursor = Cursors.Hand };
            header.Click += (sender, e) =>
            {
                // With no sub-panels, show comes out false, the loop does nothing, and only the
                // arrow is redrawn.
                bool show = !SubPanels.Cast<Control>().FirstOrDefault()?.Visible ?? false;
                foreach (Control sub in SubPanels)
                    sub.Visible = show;
                Title = title;
            };
            Controls.Add(header);
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                // Any hidden sub-panel gives ▶. All visible, or none at all, gives ▼.
                bool folded = SubPanels.Cast<Control>().Any(s => !s.Visible);
                header.Text = (folded ? "▶ " : "▼ ") + value;
            }
        }

        public string ID { get; set; }

        public IEnumerable SubPanels => Controls.OfType<UcSubPanel>();
    }
}
