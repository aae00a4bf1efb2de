namespace QUANETIX.BT.Framework
{
    /// <summary>The kinds of sign-in.</summary>
    public enum AuthTpyeEnum
    {
        None
    }
}
