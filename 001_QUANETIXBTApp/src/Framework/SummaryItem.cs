using System.Collections.Generic;

namespace QUANETIX.BT.Framework
{
    /// <summary>One item of a project's summary (a name and its value); the flags are "1" for on.</summary>
    public class SummaryItem
    {
        public string Text { get; set; }
        public string Token { get; set; }
        public string Value { get; set; }
        public string Tips { get; set; }
        public string Visible { get; set; }
        public string IsReadOnly { get; set; }
        public string Required { get; set; }
        /// <summary>"number" or "string".</summary>
        public string Kind { get; set; }
        /// <summary>The items of a group (a summary title's groups hold the items).</summary>
        public List<SummaryItem> SummaryItemList { get; set; }
    }
}
