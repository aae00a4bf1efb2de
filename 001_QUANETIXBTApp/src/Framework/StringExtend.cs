using System.Text.RegularExpressions;

namespace QUANETIX.BT.Framework
{
    public static class StringExtend
    {
        /// <summary>True for null or "".</summary>
        public static bool IsNull(this string s) => string.IsNullOrEmpty(s);

        public static bool IsNotNull(this string s) => !string.IsNullOrEmpty(s);

        /// <summary>The object's text, "" for null.</summary>
        public static string ToStr(this object o) => o?.ToString() ?? string.Empty;

        /// <summary>The number in the text, 0 when it holds none.</summary>
        public static int ToInt(this string s) => int.TryParse(s, out int value) ? value : 0;

        /// <summary>A 解密符: 8 to 20 letters and digits, with at least two of lower-case, upper-case and digits.</summary>
        public static bool CheckJmf(this string s)
        {
            if (s == null || s.Length < 8 || s.Length > 20 || !Regex.IsMatch(s, "^[A-Za-z0-9]+$"))
                return false;
            int kinds = (Regex.IsMatch(s, "[a-z]") ? 1 : 0) + (Regex.IsMatch(s, "[A-Z]") ? 1 : 0) + (Regex.IsMatch(s, "[0-9]") ? 1 : 0);
            return kinds >= 2;
        }
    }
}
