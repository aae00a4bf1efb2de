namespace QUANETIX.BT.Framework
{
    /// <summary>
    /// What an attachment row asks of its page.
    /// </summary>
    public enum AttachmentEventEnum
    {
        UPLOAD = 0,
        DOWNLOAD = 1,
        DOWNLOAD_TEMPLATE = 2,
        DEL = 3,
        PREVIEW = 4
    }
}
