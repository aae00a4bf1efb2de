/*
 * Exposes a COM class to .NET: the runtime creates the object through the class GUID, and every
 * member is an extern InternalCall forwarded to the COM implementation, so no managed logic runs
 * here.
 */
namespace MelviRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so callers reach these
    /// members only through the implemented interfaces; FCanCreate marks the type as creatable with
    /// new.
    /// </summary>
    [ComImport, Guid("F7EAD558-E3CC-428C-A9DB-B2E426D3BFC5"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class TimeStampClass : ITimeStamp, TimeStamp
    {
        /// <summary>
        /// Each DispId fixes the dispatch identifier that IDispatch callers use to invoke the
        /// member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern int GetTSPResponse();
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern object GetTimeStampToken();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern Certificate GetTSACert();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        public virtual extern DateTime GetTime();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetSerialNumber();
        /// <summary>
        /// Both arguments are marshaled as VARIANTs, and cert is marked Optional, so callers may
        /// omit it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void VerifyTimeStampToken([In, MarshalAs(UnmanagedType.Struct)] object token, [Optional, MarshalAs(UnmanagedType.Struct), In] object cert);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetTSACert([In, MarshalAs(UnmanagedType.Interface)] Certificate cert);
    }
}
