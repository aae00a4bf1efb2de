// Example: converts a Word file, or every allowed file in a folder, to pdf or ofd with ConvertUtil.
// usage: WordToOFDExample.exe <file|folder> <pdf|ofd> [web]
using System;
using System.Collections.Generic;
using System.IO;
using WordToOFDClient;

/// <summary>
/// Converts the given file, or each file found in the given folder, and keeps a per-file state in
/// ConvertUtil. Files that IsAllowFile rejects are skipped. Returns 2 on bad usage, 1 when
/// ExistFileState reports a 失败 state, else 0.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: WordToOFDExample <file|folder> <pdf|ofd> [web]");
            return 2;
        }
        // Conversion goes through the web path only when the third argument is exactly "web".
        bool useWeb = args.Length > 2 && args[2] == "web";
        var files = new List<string>();
        if (Directory.Exists(args[0])) ConvertUtil.GetAllFilesFromDir(args[0], ref files);
        else files.Add(Path.GetFullPath(args[0]));

        ConvertUtil.ResetFileState();
        foreach (string file in files)
        {
            if (!ConvertUtil.IsAllowFile(file)) continue;
            ConvertUtil.UpdateFileState(file, "转换中");
            string converted = ConvertUtil.ConvertWord(file, args[1], useWeb);
            // An empty result from ConvertWord marks a failed conversion, so SaveFile is skipped
            // and the file is marked 转换失败.
            string saved = converted == "" ? "" : ConvertUtil.SaveFile(converted, converted, true);
            ConvertUtil.UpdateFileState(file, saved == "" ? "转换失败" : "转换成功");
            Console.WriteLine("{0} -> {1} [{2}{3}]", file, saved, ConvertUtil.GetFileState(file),
                saved == "" ? "" : ", " + ConvertUtil.GetFileSize(saved) + " KB");
        }
        return ConvertUtil.ExistFileState("失败") ? 1 : 0;
    }
}
