using System;

namespace QUANETIX.BT.Common
{
    public static class Const
    {
        /// <summary>The program's folder, ending with a path separator.</summary>
        public static string AppDir => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The bid document's file types (lower case): PDF, or Word converted to PDF.</summary>
        public static readonly string[] tbFileExt = { ".pdf", ".doc", ".docx" };

        public static readonly string[] ExtWordStr = { ".doc", ".docx" };
    }
}
