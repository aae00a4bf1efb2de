using System.Configuration;

namespace CalbeDor
{
    /// <summary>
    /// Names StampUtil compares: where a seal came from (OBVAVANStamp.Source), which list
    /// GetStampList gives, the file name meaning every file, and the cloud seal service's address.
    /// </summary>
    public static class DataDefine
    {
        public const string LocalStamp = "ukey";
        public const string UkeyFileStamp = "ukeyfile";
        public const string CloudStamp = "cloud";
        public const string FileStamp = "file";
        public const string LocalListStamp = "locallist";
        public const string CloudListStamp = "cloudlist";
        public const string AllStamp = "*";

        /// <summary>The cloud seal service: the program's TsaPath setting, else the one on this machine.</summary>
        public static string TsaPath = ConfigurationManager.AppSettings["TsaPath"] ?? "http://127.0.0.1:18080/TSAService.asmx";
    }
}
