using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A panel with a title strip of TitleHeight in TitleColor; with ShowCollapse a click on the
    /// strip folds the panel to the strip and unfolds it again.
    /// </summary>
    public class UITitlePanel : UIPanel
    {
        private int _expandedHeight;

        public bool ShowCollapse { get; set; }
        public HorizontalAlignment TextAlign { get; set; }
        public Color TitleColor { get; set; } = Color.WhiteSmoke;
        public int TitleHeight { get; set; } = 35;
        /// <summary>Space between the panel's left edge and the title.</summary>
        public int TitleInterval { get; set; } = 10;

        protected override void PaintText(Graphics g)
        {
            var title = new Rectangle(0, 0, Width, TitleHeight);
            using (var brush = new SolidBrush(TitleColor))
                g.FillRectangle(brush, title);
            var flags = TextFormatFlags.VerticalCenter | (TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter
                : TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left);
            title.Inflate(-TitleInterval, 0);
            TextRenderer.DrawText(g, Text, Font, title, ForeColor, flags);
            if (ShowCollapse)
                TextRenderer.DrawText(g, _expandedHeight > 0 ? "▼" : "▲", Font, title, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!ShowCollapse || e.Y >= TitleHeight)
                return;
            if (_expandedHeight > 0)
            {
                Height = _expandedHeight;
                _expandedHeight = 0;
            }
            else
            {
                _expandedHeight = Height;
                Height = TitleHeight;
            }
            Invalidate();
        }
    }
}
