using System;
using System.Collections.Generic;

namespace QUANETIX.BT.Common
{
    public static class Const
    {
        /// <summary>The program's folder, ending with a path separator.</summary>
        public static string AppDir => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The extensions of Excel files (lower case, with the dot).</summary>
        public static List<string> excelExt { get; } = new List<string> { ".xls", ".xlsx" };
    }
}
