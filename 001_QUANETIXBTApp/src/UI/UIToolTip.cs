using System.ComponentModel;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>A tool tip; with OwnerDraw it draws itself in its BackColor and ForeColor.</summary>
    public class UIToolTip : ToolTip
    {
        public UIToolTip(IContainer container) : base(container)
        {
            Draw += (sender, e) =>
            {
                e.DrawBackground();
                e.DrawBorder();
                e.DrawText();
            };
        }
    }
}
