namespace QUANETIX.BT.Framework
{
    /// <summary>
    /// What an attachment row asks of its page. The row raises the upper-case names, the project
    /// page handles the others; the names of one action share its value.
    /// </summary>
    public enum AttachmentEventEnum
    {
        UPLOAD = 0,
        Import = UPLOAD,
        DOWNLOAD = 1,
        Down = DOWNLOAD,
        DOWNLOAD_TEMPLATE = 2,
        DownMb = DOWNLOAD_TEMPLATE,
        DEL = 3,
        Del = DEL,
        PREVIEW = 4,
        Open = PREVIEW
    }
}
