namespace QUANETIX.BT.Framework
{
    /// <summary>A problem found by a check, as CheckFrm lists it.</summary>
    public class CheckData
    {
        /// <summary>The part checked (项目信息, 页码索引, ...).</summary>
        public string ProjectName { get; set; }
        /// <summary>The item with the problem.</summary>
        public string Name { get; set; }
        /// <summary>What is wrong.</summary>
        public string Type { get; set; }
    }
}
