using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

namespace QUANETIX.BT.Common
{
    public static class FileHelper
    {
        public enum FileSizeUnit
        {
            B,
            KB,
            MB,
            GB
        }

        public static string Read(string path) => File.ReadAllText(path);

        /// <summary>Writes the text, creating or replacing the file.</summary>
        public static void Write(string path, string text) => File.WriteAllText(path, text);

        public static void BytesFile(byte[] data, string path) => File.WriteAllBytes(path, data);

        /// <summary>Deletes the file when there is one (null, "" and missing files are let be).</summary>
        public static void DeleteFile(string path)
        {
            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Grants the Windows account the right ("F", icacls' letter for full control; else read)
        /// on the file or folder. Where that can't be done (no such path or account, no Windows
        /// ACLs) the path is let be.
        /// </summary>
        public static void AddDirectorySecurity(string path, string account, string rights)
        {
            try
            {
                FileSecurity security = File.GetAccessControl(path);
                security.AddAccessRule(new FileSystemAccessRule(account, rights == "F" ? FileSystemRights.FullControl : FileSystemRights.Read, AccessControlType.Allow));
                File.SetAccessControl(path, security);
            }
            catch (System.Exception)
            {
            }
        }

        public static void DeleteFiles(List<string> paths) => paths?.ForEach(DeleteFile);

        public static void CreateDir(string path) => Directory.CreateDirectory(path);

        /// <summary>Deletes the folder when there is one (with what it holds when recursive).</summary>
        public static void DeleteDir(string path, bool recursive)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, recursive);
        }

        /// <summary>The folder's files (not those of its sub-folders).</summary>
        public static List<FileInfo> GetFiles(string dir) => new DirectoryInfo(dir).GetFiles().ToList();
    }
}
