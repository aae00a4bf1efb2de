namespace QUANETIX.BT.Common
{
    /// <summary>A PDF to merge, and the bookmark its first page gets in the merged file.</summary>
    public class Mark
    {
        public string Title { get; set; }
        public string FilePath { get; set; }
    }
}
