using System.Collections.Generic;

namespace QUANETIX.BT.Framework
{
    /// <summary>A project's configuration (Configuration.xml in the project file).</summary>
    public class Configuration
    {
        public Attachments Attachments { get; set; }
    }

    public class Attachments
    {
        public List<Attachment> AttachmentList { get; set; }
    }

    /// <summary>A named value of the project, often a file name in the project's folder.</summary>
    public class Attachment
    {
        public string Token { get; set; }
        public string Value { get; set; }
    }
}
