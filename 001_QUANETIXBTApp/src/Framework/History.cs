using System;
using System.Collections.Generic;

namespace QUANETIX.BT.Framework
{
    /// <summary>The recent-projects file (XML): one node per project file opened.</summary>
    public class History
    {
        public List<HistoryNode> Nodes { get; set; } = new List<HistoryNode>();
    }

    public class HistoryNode
    {
        public string ProjectName { get; set; }
        /// <summary>招标人 (the tenderer).</summary>
        public string zbr { get; set; }
        /// <summary>The project file.</summary>
        public string Path { get; set; }
        public DateTime ModifyTime { get; set; }
    }
}
