namespace MelviRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch interface of the time-stamp type library: the members TimeStampClass implements,
    /// in its order and with its DispIds.
    /// </summary>
    [ComImport, Guid("5B2E3A41-7C8D-4F1E-9A63-0D4C2B8E7F10"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITimeStamp
    {
        [DispId(6)]
        int GetTSPResponse();
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetTimeStampToken();
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Certificate GetTSACert();
        [DispId(9)]
        DateTime GetTime();
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSerialNumber();
        [DispId(11)]
        void VerifyTimeStampToken([In, MarshalAs(UnmanagedType.Struct)] object token, [Optional, MarshalAs(UnmanagedType.Struct), In] object cert);
        [DispId(13)]
        void SetTSACert([In, MarshalAs(UnmanagedType.Interface)] Certificate cert);
    }

    /// <summary>
    /// The coclass interface: `new TimeStamp()` creates TimeStampClass.
    /// </summary>
    [ComImport, Guid("5B2E3A41-7C8D-4F1E-9A63-0D4C2B8E7F10"), CoClass(typeof(TimeStampClass))]
    public interface TimeStamp : ITimeStamp
    {
    }

    /// <summary>
    /// The certificate object the time-stamp service hands out and takes back.
    /// </summary>
    [ComImport, Guid("5B2E3A42-7C8D-4F1E-9A63-0D4C2B8E7F10"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface Certificate
    {
    }
}
