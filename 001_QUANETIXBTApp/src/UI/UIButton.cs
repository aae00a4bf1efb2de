using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>A flat button filled with FillColor and bordered in RectColor (no border when transparent).</summary>
    public class UIButton : Button
    {
        public UIButton()
        {
            FlatStyle = FlatStyle.Flat;
        }

        public UIStyle Style { get; set; }
        public bool StyleCustomMode { get; set; }
        public Color FillColor { get => BackColor; set => BackColor = value; }

        public Color RectColor
        {
            get => FlatAppearance.BorderSize == 0 ? Color.Transparent : FlatAppearance.BorderColor;
            set
            {
                FlatAppearance.BorderSize = value.A == 0 ? 0 : 1;
                if (value.A != 0)
                    FlatAppearance.BorderColor = value;
            }
        }
    }

    /// <summary>A button with a symbol at its left, or at its right when ImageAlign is a right alignment.</summary>
    public class UISymbolButton : UIButton
    {
        public int Symbol { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int size = Font.Height;
            bool right = (ImageAlign & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0;
            UIDraw.Symbol(e.Graphics, Symbol, size, ForeColor, new Rectangle(right ? Width - size - 4 : 4, 0, size, Height));
        }
    }
}
