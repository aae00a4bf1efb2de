// Example: lists the seals of the certificate on the USB key (stubs/UKey, from its slots and its
// seal files) and those the cloud seal service (stubs/TsaService) holds for it, then reads a seal
// file and exports its image and data.
// usage: CalbeDorExample.exe [seal file] [output folder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using CalbeDor;
using EStamper.Token;
using UKey;

/// <summary>
/// Reads the certificate from the USB key, prints every seal list found for it, then loads one seal
/// file and exports it. The key is opened only long enough to copy out the certificate; the seal
/// lookups that follow use that copy. A failed cloud lookup arrives as LocalException and is
/// printed without stopping the run. A seal file that yields no seal ends the program with exit
/// code 1; otherwise it returns 0 after exporting.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        // With no arguments, the seal file defaults to seal.dat beside the program and the output
        // goes to a calbedor-example folder under the temp path.
        string sealFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seal.dat");
        string outDir = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "calbedor-example");
        Directory.CreateDirectory(outDir);

        X509Certificate2 cert;
        using (UKeyDevice key = UKeyDevice.Open())
        {
            // Only the first container on the key is read; its certificate bytes are copied into
            // cert before the using block disposes the key.
            cert = new X509Certificate2(key.ExportCertificate(key.GetContainers()[0]));
        }
        Console.WriteLine("certificate on the key: " + cert.Subject + ", serial " + cert.SerialNumber);

        // The second argument picks the local source: 0 is printed as the key's slots,
        // DataDefine.AllStamp as its seal files.
        Print("key slots", StampUtil.GetLocalStamp(cert, 0));
        Print("key files", StampUtil.GetLocalStamp(cert, DataDefine.AllStamp));
        try
        {
            Print("cloud (" + DataDefine.TsaPath + ")", StampUtil.GetCloudStamp(cert));
        }
        catch (LocalException ex)
        {
            Console.WriteLine("cloud: error " + ex.Error.ID + " " + ex.Message + " (is stubs/TsaService running?)");
        }

        OBVAVANStamp stamp = StampUtil.GetStampFromFile(sealFile);
        if (stamp == null)
        {
            Console.WriteLine("no seal in " + sealFile);
            return 1;
        }
        Print("seal file " + sealFile, new List<OBVAVANStamp> { stamp });
        // Both exported files take their name from the seal's ID; the image's extension comes from
        // its ImageType.
        string image = Path.Combine(outDir, stamp.ID + "." + stamp.ImageType);
        string data = Path.Combine(outDir, stamp.ID + ".seal");
        Console.WriteLine("exported image: " + StampUtil.ExportImage(stamp, image) + " " + image);
        Console.WriteLine("exported data:  " + StampUtil.ExportData(stamp, data) + " " + data);
        StampUtil.ClearSealList();
        return 0;
    }

    private static void Print(string title, List<OBVAVANStamp> stamps)
    {
        Console.WriteLine(title + ": " + stamps.Count + " seal(s)");
        foreach (OBVAVANStamp s in stamps)
        {
            // The location shows "slot N" when MuType is nonzero, else "file name" when
            // UkeyFileName is set, else nothing.
            Console.WriteLine("  {0} \"{1}\" {2}x{3} mm, {4}, source {5}{6}, valid {7:yyyy-MM-dd} to {8:yyyy-MM-dd}",
                s.ID, s.Name, s.Width, s.Height, s.KeyType, s.Source,
                s.MuType != 0 ? " slot " + s.MuType : s.UkeyFileName != null ? " file " + s.UkeyFileName : "", s.StartTime, s.EndTime);
        }
    }
}
