using System;

namespace QUANETIX.BT.Common
{
    public static class Const
    {
        /// <summary>The program's folder, ending with a path separator.</summary>
        public static string AppDir => AppDomain.CurrentDomain.BaseDirectory;
    }
}
