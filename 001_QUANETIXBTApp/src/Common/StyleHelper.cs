using System.Drawing;

namespace QUANETIX.BT.Common
{
    public static class StyleHelper
    {
        /// <summary>The program's theme colour, used for title bars and borders.</summary>
        public static Color FormTitleColor => Color.FromArgb(44, 155, 255);
    }
}
