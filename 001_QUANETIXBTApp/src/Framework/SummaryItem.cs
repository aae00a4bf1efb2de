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
    }
}
