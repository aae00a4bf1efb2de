using System.Windows.Forms;
using AxHWTHRPOSTILLib;

namespace QUANETIX.BT.App
{
    /// <summary>The 安签宝 signing viewer: the HWThrPostil seal control (AxPostil), on a local PDF.</summary>
    public class AipPDFViewerControl : UserControl
    {
        public AipPDFViewerControl()
        {
            AxPostil = new AxHWThrPostil { Dock = DockStyle.Fill };
            Controls.Add(AxPostil);
        }

        public AxHWThrPostil AxPostil { get; }

        /// <summary>False when the control could not open the file.</summary>
        public bool OpenLocalFile(string path) => AxPostil.LoadFile(path) == 1;
    }
}
