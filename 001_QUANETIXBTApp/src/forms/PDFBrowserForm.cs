using QUANETIX.UI;

namespace QUANETIX.BT.App.forms
{
    /// <summary>Named by a using static in ExpandablePanel/EventTypeEnum.cs, which takes nothing from it.</summary>
    public class PDFBrowserForm : UIForm
    {
    }
}
