/*
 * Paints in layers: the base Panel fills FillColor, a disabled panel is then covered with
 * FillDisableColor, the text follows through the overridable PaintText, and the border comes last
 * so neither fill hides it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A panel filled with FillColor, bordered on RectSides in RectColor, its Text centred. When it
    /// is disabled the disable colours are used, unless they are transparent.
    /// </summary>
    public class UIPanel : Panel
    {
        public UIPanel()
        {
            // SupportsTransparentBackColor lets FillColor take a transparent colour; ResizeRedraw
            // repaints the whole panel on resize so the border follows the edges.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public UIStyle Style { get; set; }
        public bool StyleCustomMode { get; set; }
        public UICornerRadiusSides RadiusSides { get; set; }
        public Color FillColor { get => BackColor; set => BackColor = value; }
        /// <summary>
        /// Both disable colours start transparent, so a disabled panel looks like an enabled one
        /// until one of them is set.
        /// </summary>
        public Color FillDisableColor { get; set; } = Color.Transparent;
        public Color RectColor { get; set; } = Color.Silver;
        public Color RectDisableColor { get; set; } = Color.Transparent;
        public ToolStripStatusLabelBorderSides RectSides { get; set; } = ToolStripStatusLabelBorderSides.All;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            bool disabled = !Enabled;
            if (disabled && FillDisableColor.A > 0)
                using (var brush = new SolidBrush(FillDisableColor))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
            PaintText(e.Graphics);
            UIDraw.Rect(e.Graphics, ClientRectangle, disabled && RectDisableColor.A > 0 ? RectDisableColor : RectColor, RectSides);
        }

        protected virtual void PaintText(Graphics g)
        {
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
