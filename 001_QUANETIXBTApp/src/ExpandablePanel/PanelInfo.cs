namespace QUANETIX.BT.App.ExpandablePanel
{
    /// <summary>A scoring point's values as its row shows them.</summary>
    public class PanelInfo
    {
        public string ID { get; set; }
        public string Text { get; set; }
        /// <summary>"无": the bid document has no pages for the point.</summary>
        public bool NoPageIndex { get; set; }
        public string StartPage { get; set; }
        public string EndPage { get; set; }
    }
}
