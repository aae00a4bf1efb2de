using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{
    /// <summary>A summary item's row on the outline browser's project page: the bid wizard's EditControl, its text box named txtVale.</summary>
    public class LabelInputControl : EditControl
    {
        public LabelInputControl(SummaryItem item) : base(item)
        {
        }

        public UITextBox txtVale => uiTextBox;
    }
}
