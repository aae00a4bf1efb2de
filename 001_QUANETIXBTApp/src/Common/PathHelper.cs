using System.IO;

namespace QUANETIX.BT.Common
{
    public static class PathHelper
    {
        public static string AppDir => Const.AppDir;

        /// <summary>The program's scratch folder (made on first use); each opened project is unpacked into a folder of its own here.</summary>
        public static string AppTemporaryDir => Directory.CreateDirectory(Path.Combine(AppDir, "Temp")).FullName;

        /// <summary>The folder the signing forms build the bid packages in (made on first use).</summary>
        public static string AppTempCopeDir => Directory.CreateDirectory(Path.Combine(AppTemporaryDir, "Cope")).FullName;

        /// <summary>The folder the priced bill's report PDFs are written to (made on first use).</summary>
        public static string AppTempCopeDirByReport => Directory.CreateDirectory(Path.Combine(AppTemporaryDir, "Report")).FullName;
    }
}
