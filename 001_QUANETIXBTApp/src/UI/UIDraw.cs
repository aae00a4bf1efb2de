using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>Drawing shared by the library's controls: border sides and icon-font symbols.</summary>
    internal static class UIDraw
    {
        /// <summary>Draws the chosen sides of a one-pixel border just inside rect.</summary>
        public static void Rect(Graphics g, Rectangle rect, Color color, ToolStripStatusLabelBorderSides sides)
        {
            if (color.A == 0 || sides == ToolStripStatusLabelBorderSides.None)
                return;
            int r = rect.Right - 1, b = rect.Bottom - 1;
            using (var pen = new Pen(color))
            {
                if ((sides & ToolStripStatusLabelBorderSides.Left) != 0) g.DrawLine(pen, rect.Left, rect.Top, rect.Left, b);
                if ((sides & ToolStripStatusLabelBorderSides.Top) != 0) g.DrawLine(pen, rect.Left, rect.Top, r, rect.Top);
                if ((sides & ToolStripStatusLabelBorderSides.Right) != 0) g.DrawLine(pen, r, rect.Top, r, b);
                if ((sides & ToolStripStatusLabelBorderSides.Bottom) != 0) g.DrawLine(pen, rect.Left, b, r, b);
            }
        }

        /// <summary>
        /// Draws a symbol, a code point of the FontAwesome icon font (Debian's fonts-font-awesome),
        /// centred in rect; size 0 draws nothing.
        /// </summary>
        public static void Symbol(Graphics g, int symbol, int size, Color color, Rectangle rect)
        {
            if (symbol <= 0 || size <= 0)
                return;
            using (var font = new Font("FontAwesome", size, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, char.ConvertFromUtf32(symbol), font, rect, color,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }
}
