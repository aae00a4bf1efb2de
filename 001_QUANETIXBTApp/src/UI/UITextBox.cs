/*
 * Paints a flat border and a grey watermark over the native text box after each WM_PAINT. Focus
 * changes force that repaint, because whether the watermark shows depends on focus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A text box bordered in RectColor and filled with FillColor, showing Watermark while it is
    /// empty and unfocused. With EnterAsTab the Enter key moves the focus on. Maximum and Minimum
    /// are only stored; nothing reads them.
    /// </summary>
    public class UITextBox : TextBox
    {
        /// <summary>
        /// The Win32 paint message, the only one after which WndProc draws.
        /// </summary>
        private const int WM_PAINT = 0x000F;

        public UITextBox()
        {
            // The native border is removed so the border drawn in WndProc is the only one.
            BorderStyle = BorderStyle.None;
        }

        public UIStyle Style { get; set; }
        public bool StyleCustomMode { get; set; }
        public UICornerRadiusSides RadiusSides { get; set; }
        public Color FillColor { get => BackColor; set => BackColor = value; }
        public Color RectColor { get; set; } = Color.Silver;
        public string Watermark { get; set; }
        public bool EnterAsTab { get; set; }
        public double Maximum { get; set; } = double.MaxValue;
        public double Minimum { get; set; } = double.MinValue;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (EnterAsTab && e.KeyCode == Keys.Enter)
            {
                // Keeps the Enter key from reaching the box as typed input.
                e.SuppressKeyPress = true;
                // Moves forward to the next tab stop, looking into nested containers and wrapping
                // around after the last one.
                Parent?.SelectNextControl(this, true, true, true, true);
            }
            base.OnKeyDown(e);
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            // Repaints so that WndProc hides the watermark now that the box has focus.
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            // Repaints so that an empty box shows its watermark again.
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            // The native painting runs first, so the watermark and border drawn next stay on top
            // of it.
            base.WndProc(ref m);
            if (m.Msg != WM_PAINT)
                return;
            using (var g = CreateGraphics())
            {
                if (TextLength == 0 && !Focused && !string.IsNullOrEmpty(Watermark))
                    TextRenderer.DrawText(g, Watermark, Font, ClientRectangle, Color.Gray, TextFormatFlags.VerticalCenter);
                UIDraw.Rect(g, ClientRectangle, RectColor, ToolStripStatusLabelBorderSides.All);
            }
        }
    }
}
