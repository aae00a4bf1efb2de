using System;
using System.Collections.Generic;

namespace QUANETIX.BT.Common
{
    public static class Const
    {
        /// <summary>The program's folder, ending with a path separator.</summary>
        public static string AppDir => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The bid document's file types (lower case): PDF, or Word converted to PDF.</summary>
        public static readonly string[] tbFileExt = { ".pdf", ".doc", ".docx" };

        /// <summary>What an outline node takes (lower case): PDF, Word, or the priced bill on its node.</summary>
        public static readonly string[] ExtStr = { ".pdf", ".doc", ".docx", ".18atb" };

        public static readonly string[] ExtWordStr = { ".doc", ".docx" };

        /// <summary>The extensions of Excel files (lower case, with the dot).</summary>
        public static List<string> excelExt { get; } = new List<string> { ".xls", ".xlsx" };
    }
}
