using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    public class UILabel : Label
    {
        public UIStyle Style { get; set; }
        public bool StyleCustomMode { get; set; }
    }

    /// <summary>
    /// A label with a symbol in SymbolColor centred in its left padding; SymbolSize 0 hides it and
    /// keeps the padding. RectSides are drawn in ForeColor.
    /// </summary>
    public class UISymbolLabel : UILabel
    {
        public int Symbol { get; set; }
        public int SymbolSize { get; set; } = 24;
        public Color SymbolColor { get; set; } = Color.Black;
        public int Radius { get; set; }
        public UICornerRadiusSides RadiusSides { get; set; }
        public ToolStripStatusLabelBorderSides RectSides { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            UIDraw.Symbol(e.Graphics, Symbol, SymbolSize, SymbolColor, new Rectangle(0, 0, Padding.Left, Height));
            UIDraw.Rect(e.Graphics, ClientRectangle, ForeColor, RectSides);
        }
    }

    public class UILinkLabel : LinkLabel
    {
        public UIStyle Style { get; set; }
    }

    /// <summary>A clickable picture.</summary>
    public class UIImageButton : PictureBox
    {
    }
}
