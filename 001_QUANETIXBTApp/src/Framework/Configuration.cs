using System.Collections.Generic;
using System.IO;

namespace QUANETIX.BT.Framework
{
    /// <summary>A project's configuration (Configuration.xml, or Configuration1.xml for a multi-stage bid, in the project file).</summary>
    public class Configuration
    {
        /// <summary>The tender file's version.</summary>
        public string Version { get; set; }
        public Summarys Summarys { get; set; }
        public Attachments Attachments { get; set; }

        /// <summary>
        /// The configuration's file name in an unpacked project: Configuration1.xml beside the
        /// StageInfo.xml of a multi-stage bid, else Configuration.xml.
        /// </summary>
        public static string FileNameIn(string folder) => File.Exists(Path.Combine(folder, "StageInfo.xml")) ? "Configuration1.xml" : "Configuration.xml";

        /// <summary>The items of the summary title with this token ("zb" the tender's, "tb" the bidder's): its first group's; empty when there are none.</summary>
        public List<SummaryItem> GetSummaryItems(string token) =>
            Summarys?.SummaryTitleList.Find(t => t.Token == token)?.SummaryItemList?.Find(g => g != null)?.SummaryItemList ?? new List<SummaryItem>();
    }

    /// <summary>The summary titles: "zb" (the tender's items) and "tb" (the bidder's).</summary>
    public class Summarys
    {
        public List<SummaryTitle> SummaryTitleList { get; set; } = new List<SummaryTitle>();
    }

    public class SummaryTitle
    {
        public string Token { get; set; }
        /// <summary>Groups of items; the first group's SummaryItemList holds the items.</summary>
        public List<SummaryItem> SummaryItemList { get; set; } = new List<SummaryItem>();
    }

    public class Attachments
    {
        public List<Attachment> AttachmentList { get; set; } = new List<Attachment>();
    }

    /// <summary>A named value of the project, often a file name in the project's folder.</summary>
    public class Attachment
    {
        public string Token { get; set; }
        public string Value { get; set; }
        public string DisplayName { get; set; }
        public string Tips { get; set; }
        /// <summary>The template's file name.</summary>
        public string MBName { get; set; }
    }

    /// <summary>The 评标办法 outline (its file is named by the "评标办法" attachment): review items and their scoring points.</summary>
    public class FileDirectorys
    {
        public string MethodType { get; set; }
        public List<FileDirectory> DirectoryList { get; set; } = new List<FileDirectory>();
    }

    public class FileDirectory
    {
        public string ID { get; set; }
        public string Text { get; set; }
        /// <summary>"1": the review item is a single leaf.</summary>
        public string EvalType { get; set; }
        public List<Nodes> NodesList { get; set; } = new List<Nodes>();
    }

    public class Nodes
    {
        public List<Node> NodeList { get; set; } = new List<Node>();
    }

    public class Node
    {
        public string ID { get; set; }
        public string Text { get; set; }
        /// <summary>The PDF's file name in the project folder.</summary>
        public string Value { get; set; }
        /// <summary>The Word file's name in the project folder.</summary>
        public string Word { get; set; }
        public bool NoPageIndex { get; set; }
        public string StartPage { get; set; }
        public string EndPage { get; set; }
    }

    /// <summary>The open project: its folder, its configuration and the 评标办法 outline.</summary>
    public class ConfData
    {
        public string FilePath { get; set; }
        public Configuration Configuration { get; set; }
        public string ConfigurationFilePath { get; set; }
        public string PbbfFilePath { get; set; }
        public FileDirectorys PbbfEntity { get; set; }
    }

    /// <summary>What the outline browser hands its document page: the project's folder, the outline's file and the outline.</summary>
    public class PdfViewData
    {
        public string FilePath { get; set; }
        public string AttachmentPath { get; set; }
        public FileDirectorys FileDirectorys { get; set; }
    }
}
