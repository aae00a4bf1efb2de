namespace QUANETIX.BT.Framework
{
    /// <summary>The program's shared state.</summary>
    public static class GlobalHelper
    {
        /// <summary>This build's version, as the About box shows it.</summary>
        public static string LocalVersion => "V" + typeof(GlobalHelper).Assembly.GetName().Version;
    }
}
