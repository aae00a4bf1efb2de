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
    }
}
