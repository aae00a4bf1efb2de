/*
 * Declares the managed view of a COM dispatch interface so .NET code can drive an unmanaged PDF
 * viewer object through it. Each property accessor and method has no managed body; the runtime
 * forwards the call to the COM object using the listed DispId. Strings cross as BSTRs in both
 * directions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace iWebPDFAddinLib
{
    /// <summary>
    /// TypeIdentifier with this Guid lets the embedded type be matched by GUID with the same
    /// interface in other assemblies, and the Guid must equal the COM interface's IID or casting
    /// the COM object to this interface fails.
    /// </summary>
    [TypeIdentifier, Guid("F75395CD-F632-442C-A175-2DD907C235B8")]
    [ComImport]
    public interface IiWebPDFFun
    {
        [DispId(4)]
        int isOpen { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] set; }

        [DispId(5)]
        bool ShowMenus { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] set; }

        [DispId(6)]
        bool ShowPostil { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] set; }

        [DispId(8)]
        bool ShowTitle { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] set; }

        [DispId(9)]
        bool ShowTools { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        int WebClose();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        int WebOpenLocalFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        int EnableTools([In, MarshalAs(UnmanagedType.BStr)] string sTools, [In] int bEnable);

        /// <summary>
        /// DispIds from here on are written in hex, so 0x17 is dispatch id 23; the property
        /// attribute and both of its accessors must carry the same id or the getter and setter
        /// reach different members.
        /// </summary>
        [DispId(0x17)]
        int Zoom { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] set; }

        [DispId(0x19)]
        int CurPage { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] set; }

        /// <summary>
        /// These parameters lack [In], but strings and an int passed by value still flow only into
        /// the call, so nothing is copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x37)]
        void AppendTools([MarshalAs(UnmanagedType.BStr)] string strIndex, [MarshalAs(UnmanagedType.BStr)] string Caption, int lIcon);

        [DispId(0x39), MethodImpl(MethodImplOptions.InternalCall)]
        void EnableUserTools([MarshalAs(UnmanagedType.BStr)] string strIndex, bool blEnabled);

        /// <summary>
        /// The returned BSTR becomes a new managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6a)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string SignatureItem([In] int nIndex);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6b)]
        int SignatureCount();

        [DispId(0xb9)]
        int ShowDigitalSignature { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb9)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0xb9)] set; }

        [DispId(0xbb)]
        bool ShowTabBarVisible { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xbb)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0xbb)] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc1)]
        bool SetFieldByName([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.BStr)] string Value);

        [DispId(0xfc), MethodImpl(MethodImplOptions.InternalCall)]
        int HasPreSignature();
    }
}
