using System.Windows.Forms;
using QUANETIX.BT.Framework;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// Stands in for AhCaService.cs, which stays out of the compile until the sign-in issue brings
    /// it in (this file then goes): with no sign-in yet, HistoryFrm opens no project.
    /// </summary>
    public class AhCaService
    {
        public static bool Init(out AuthTpyeEnum authTpye, Form form, int entry = 0, bool isHfzx = false)
        {
            authTpye = AuthTpyeEnum.None;
            return false;
        }
    }
}
