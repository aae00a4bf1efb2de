using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using QUANETIX.BT.Common.mobileAuth.response.axb;
using QUANETIX.BT.Common.mobileAuth.response.eqianbao;
using QUANETIX.BT.Common.mobileAuth.response.sasd;

namespace QUANETIX.BT.Framework
{
    /// <summary>The program's shared state: the sign-in and the open project.</summary>
    public static class GlobalHelper
    {
        /// <summary>This build's version, as the About box shows it.</summary>
        public static string LocalVersion => "V" + typeof(GlobalHelper).Assembly.GetName().Version;

        public static AuthTpyeEnum AuthTpye { get; set; }
        /// <summary>The e签盾 login.</summary>
        public static EqbLoginData QueryLoginTaskData { get; set; }
        /// <summary>The 安签宝 login, and the business id its login task was made with.</summary>
        public static QueryLoginData QueryLoginData4Axb { get; set; }
        public static string YwUuid4Axb { get; set; }
        /// <summary>The 数信签 login.</summary>
        public static SasdLoginData QueryLoginTaskData4ASasd { get; set; }
        /// <summary>The CA互认 login; nothing signs in this way yet, so it stays null.</summary>
        public static CaShareLoginData QueryLoginData4CaShare { get; set; }

        /// <summary>The open project's tender items ("zb") and bidder items ("tb").</summary>
        public static List<SummaryItem> ZbItems { get; set; }
        public static List<SummaryItem> TbItems { get; set; }
        /// <summary>The tender asks for a priced bill / project-manager information.</summary>
        public static bool IsExistBill { get; set; }
        public static bool IsExistPMInfo { get; set; }
        /// <summary>A multi-stage bid (its project holds StageInfo.xml), and that stage information.</summary>
        public static bool IsMultiStageBid { get; set; }
        public static Configuration StageInfo { get; set; }
        /// <summary>The project is one of the 合肥 centre's (its "合肥中心标志" attachment is "1").</summary>
        public static bool IsHfzx { get; set; }
        /// <summary>The configuration's file name in the project, and the bid PDF's.</summary>
        public static string ConfigurationFileName { get; set; }
        public static string TbFileName { get; set; }
        public static string ZbFileVersion { get; set; }
        public static string CostDogNum { get; set; }
        public static string BidFileCreateCode { get; set; }
        /// <summary>The 解密符 chosen for the bid, and whether the project already holds one.</summary>
        public static bool IsJmf { get; set; }
        public static string Jmf { get; set; }
        public static bool ExistJmfFile { get; set; }

        /// <summary>
        /// Takes the project unpacked in folder as the open one and answers its configuration
        /// (null when it has none): Configuration1.xml beside the StageInfo.xml of a multi-stage
        /// bid, else Configuration.xml; then its items, flags and the file names it goes by
        /// (fileName is the project file's name); it starts with no 解密符. The local database
        /// gets the bid's row of this tender version (bid_file_info) when it has none, for the
        /// wizard to fill in.
        /// </summary>
        public static Configuration LoadProject(string folder, string fileName)
        {
            string stageFile = Path.Combine(folder, "StageInfo.xml");
            IsMultiStageBid = File.Exists(stageFile);
            StageInfo = IsMultiStageBid ? Common.XmlHelper.DeserializeByPath<Configuration>(stageFile) : null;
            ConfigurationFileName = Configuration.FileNameIn(folder);
            Configuration configuration = Common.XmlHelper.DeserializeByPath<Configuration>(Path.Combine(folder, ConfigurationFileName));
            ZbItems = configuration?.GetSummaryItems("zb") ?? new List<SummaryItem>();
            TbItems = configuration?.GetSummaryItems("tb") ?? new List<SummaryItem>();
            List<Attachment> attachments = configuration?.Attachments?.AttachmentList ?? new List<Attachment>();
            IsExistBill = attachments.Exists(a => a.Token == "已标价工程量清单");
            IsExistPMInfo = attachments.Exists(a => a.Token == "项目经理信息");
            IsHfzx = attachments.Find(a => a.Token == "合肥中心标志")?.Value == "1";
            string tbFile = attachments.Find(a => a.Token == "投标文件PDF")?.Value;
            TbFileName = string.IsNullOrWhiteSpace(tbFile) ? fileName + ".pdf" : tbFile;
            ZbFileVersion = configuration?.Version;
            IsJmf = false;
            Jmf = string.Empty;
            try
            {
                Common.SQLiteHelper.ExecuteNonQuery("INSERT INTO bid_file_info (version) SELECT @version WHERE NOT EXISTS (SELECT 1 FROM bid_file_info WHERE version = @version);",
                    new SQLiteParameter("@version", ZbFileVersion));
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.Error("记录投标文件信息失败", ex.ToString());
            }
            return configuration;
        }

        /// <summary>The value of the tender item with this token (null when there is none).</summary>
        public static string GetZbValueByToken(string token) => ZbItems?.Find(i => i.Token == token)?.Value;

        /// <summary>The value of the bidder item with this token (null when there is none).</summary>
        public static string GetValueByToken(string token) => TbItems?.Find(i => i.Token == token)?.Value;

        public static void UpdateTbItemsByToken(string token, string value)
        {
            SummaryItem item = TbItems?.Find(i => i.Token == token);
            if (item != null)
                item.Value = value;
        }
    }

    /// <summary>A CA互认 login: the company's name.</summary>
    public class CaShareLoginData
    {
        public string orgName { get; set; }
    }
}
