/*
 * Declares integer constant sets and two COM-imported classes so managed code can call a native
 * component through runtime interop. Each enum names values that cross the interop boundary, so
 * its numbers must match what the native side expects, and renumbering a member silently changes
 * what gets sent. The classes have no managed bodies: methods marked InternalCall with the Runtime
 * code type are forwarded by the runtime to the COM object identified by the class GUID. Because
 * of ClassInterfaceType.None, callers reach members through the listed interfaces rather than a
 * generated class interface.
 */
namespace UltraLiteAFLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Values run from 0 to 4 with no gaps, and 0 (solid) is also the default value of an unset
    /// field of this type.
    /// </summary>
    public enum PenPatternConstants {
        
        AF_PEN_PATTERN_SOLID = 0,
        
        AF_PEN_PATTERN_DASH = 1,
        
        AF_PEN_PATTERN_DOT = 2,
        
        AF_PEN_PATTERN_DASHDOT = 3,
        
        AF_PEN_PATTERN_DASHDOTDOT = 4,
    }
    
    public enum RasterOpConstants {
        
        AF_ROP_COPY = 0,
        
        AF_ROP_XOR = 1,
    }
    
    /// <summary>
    /// The numbers combine bitwise: BOTH is 3, which equals HORIZONTAL (1) OR VERTICAL (2), and
    /// NONE is 0.
    /// </summary>
    public enum ScrollBarsToUseConstants {
        
        AF_SCROLLBARS_NONE = 0,
        
        AF_SCROLLBARS_HORIZONTAL = 1,
        
        AF_SCROLLBARS_VERTICAL = 2,
        
        AF_SCROLLBARS_BOTH = 3,
    }
    
    public enum ScrollDirectionConstants {
        
        AF_SCROLL_VERTICAL = 0,
        
        AF_SCROLL_HORIZONTAL = 1,
    }
    
    /// <summary>
    /// DRAG is 0, so a zero received from the native side reads as a drag rather than a step or
    /// page movement.
    /// </summary>
    public enum ScrollReasonConstants {
        
        AF_SCROLL_DRAG = 0,
        
        AF_SCROLL_SMALLUP = 1,
        
        AF_SCROLL_SMALLDOWN = 2,
        
        AF_SCROLL_LARGEUP = 3,
        
        AF_SCROLL_LARGEDOWN = 4,
    }
    
    public enum TextBoxInputModeConstants {
        
        textBoxInputModePredictive = 0,
        
        textBoxInputModePredictiveUpperCase = 1,
        
        textBoxInputModePredictiveLowerCase = 2,
        
        textBoxInputModeAlpha = 3,
        
        textBoxInputModeNumeric = 4,
    }
    
    /// <summary>
    /// There is a third state (2) beside 0 and 1, so a plain bool cannot hold these values without
    /// losing DONTCARE.
    /// </summary>
    public enum TriBooleanConstants {
        
        AF_TRI_FALSE = 0,
        
        AF_TRI_TRUE = 1,
        
        AF_TRI_DONTCARE = 2,
    }
    
    /// <summary>
    /// Each LOCAL member equals its CLASS counterpart plus 128. For example, TST_CLASS_ISTRING 7 +
    /// 128 = 135 = TST_LOCAL_ISTRING. TST_LOCAL_CONTEXT is 128 itself and has no CLASS partner. No
    /// member is 0, so default(TypedStreamTypeConstants) matches no named value.
    /// </summary>
    public enum TypedStreamTypeConstants {
        
        TST_CLASS_BOOLEAN = 1,
        
        TST_CLASS_BYTE = 2,
        
        TST_CLASS_CURRENCY = 3,
        
        TST_CLASS_IDATETIME = 4,
        
        TST_CLASS_DOUBLE = 5,
        
        TST_CLASS_INTEGER = 6,
        
        TST_CLASS_ISTRING = 7,
        
        TST_CLASS_LONG = 8,
        
        TST_CLASS_SINGLE = 9,
        
        TST_LOCAL_CONTEXT = 128,
        
        TST_LOCAL_BOOLEAN = 129,
        
        TST_LOCAL_BYTE = 130,
        
        TST_LOCAL_CURRENCY = 131,
        
        TST_LOCAL_IDATETIME = 132,
        
        TST_LOCAL_DOUBLE = 133,
        
        TST_LOCAL_INTEGER = 134,
        
        TST_LOCAL_ISTRING = 135,
        
        TST_LOCAL_LONG = 136,
        
        TST_LOCAL_SINGLE = 137,
    }
    
    public enum TypedStreamVersionConstants {
        
        /// <summary>
        /// This is 128, the same high-bit value that separates the LOCAL and CLASS type codes
        /// above.
        /// </summary>
        TST_VERSION_SPECIFIC = 128,
    }
    
    /// <summary>
    /// 0 is the unknown status, so an uninitialized field of this type reads as unknown rather than
    /// valid.
    /// </summary>
    public enum ULAuthStatusCode {
        
        ulAuthStatusUnknown = 0,
        
        ulAuthStatusValid = 1,
        
        ulAuthStatusValidButExpiresSoon = 2,
        
        ulAuthStatusExpired = 3,
        
        ulAuthStatusInvalid = 4,
        
        ulAuthStatusInUse = 5,
    }
    
    /// <summary>
    /// The GUID selects the native coclass. Unlike ULFileTransferClass, this class carries no
    /// FCanCreate type-library flag.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("E6A902E5-7925-4B02-816E-1F0DB5600394")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class ULColumnClass : IULColumn, ULColumn, IULColumnSchema {
        
        /// <summary>
        /// Late-bound calls use these dispatch IDs, so they must stay equal to the IDs in the
        /// native type library.
        /// </summary>
        [DispIdAttribute(12)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetNull();
        
        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetToDefault();
        
        /// <summary>
        /// The data array and filled_len are both passed in and out, with data going through the
        /// named custom marshaler, so both carry results back. The native implementation decides
        /// what the bool result means.
        /// </summary>
        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool GetByteChunk(
                    [In()] int src_offset, 
                    [In()] [Out()] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, 
                    [In()] int data_len, 
                    [In()] [Out()] ref int filled_len);
        
        /// <summary>
        /// Only data_len is passed as the byte count, so it must not exceed data.Length on the
        /// caller's side.
        /// </summary>
        [DispIdAttribute(15)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetByteChunk(
                    [In()] [Out()] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, 
                    [In()] int data_len);
        
        [DispIdAttribute(16)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AppendByteChunk(
                    [In()] [Out()] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, 
                    [In()] int data_len);
        
        /// <summary>
        /// The string travels both ways as a BSTR, and string_length is sent separately from the
        /// string itself.
        /// </summary>
        [DispIdAttribute(17)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool GetStringChunk(
                    [In()] int src_offset, 
                    [In()] [Out()] [MarshalAs(UnmanagedType.BStr)] ref string data, 
                    [In()] int string_length, 
                    [In()] [Out()] ref int filled_len);
        
        /// <summary>
        /// The string is marshalled in one direction only, unlike the ref parameter of
        /// GetStringChunk.
        /// </summary>
        [DispIdAttribute(18)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AppendStringChunk(
                    [In()] [MarshalAs(UnmanagedType.BStr)] string data);
    }
    
    /// <summary>
    /// ComSourceInterfaces names the dispatch interface whose events this class raises. The doubled
    /// null terminator ends the list of names in the format the attribute expects.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("DF29987F-B25D-4E07-8D1D-BBA6ED555595")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComSourceInterfacesAttribute("UltraLiteAFLib._IULFileTransferEvent_dispatch\0\0")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    public class ULFileTransferClass : IULFileTransfer, ULFileTransfer, _IULFileTransferEvent_dispatch_Event {
        
        [DispIdAttribute(17)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AddAuthenticationParm([In()] [MarshalAs(UnmanagedType.BStr)] string newParm);
        
        [DispIdAttribute(18)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ClearAuthenticationParms();
        
        [DispIdAttribute(19)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool DownloadFile();
        
        [DispIdAttribute(20)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CancelTransfer();
        
        /// <summary>
        /// These accessors subscribe and unsubscribe handlers for the progress event from the
        /// source interface. Unlike the methods above, they carry no DispId.
        /// </summary>
        public virtual extern void add_OnTransferProgressChanged(_IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler A_1);
        
        public virtual extern void remove_OnTransferProgressChanged(_IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler A_1);
    }
}
