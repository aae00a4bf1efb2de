/*
 * Lists three choices for handling a target file that already exists.
 */
namespace WordToOFDClient
{
    public enum FileExistsAction
    {
        Overwrite,
        Append,
        Cancel
    }


}
