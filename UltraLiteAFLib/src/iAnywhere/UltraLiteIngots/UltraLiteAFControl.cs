/*
 * Exposes an ActiveX control to Windows Forms through an AxHost wrapper, and declares the
 * enumerations and COM interfaces that go with that library. When AxHost has created the COM
 * object, AttachInterfaces casts it to IULConnectionParms and stores it in the ocx field. Every
 * property of ULConnectionParms reads or writes that field. Each property first checks ocx and
 * throws InvalidActiveXStateException when it is null, so no property works before the object is
 * attached or if the cast failed. The enums carry integer codes that cross the COM boundary, and
 * IAFStream and IBasicStream are dual dispatch interfaces whose members carry DispIds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace iAnywhere.UltraLiteIngots
{
    /// <summary>
    /// The CLSID in the AxHost.Clsid attribute and the string passed to the base constructor are
    /// the same value. AxHost creates the COM object from the constructor string, so keeping the
    /// two equal keeps the attribute describing the object that is actually created.
    /// </summary>
    [ToolboxItem(true)]
    [AxHost.Clsid("{5cbf5868-4853-4d63-9061-426b8a3b8469}")]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(ULConnectionParms))]
    public class ULConnectionParms : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Typed handle to the hosted COM object. It stays null until AttachInterfaces succeeds,
        /// and every property below treats null as the not-yet-attached state.
        /// </summary>
        private UltraLiteAFLib.IULConnectionParms ocx = null;

        /// <summary>
        /// Hands the CLSID to AxHost. No property here works until AxHost has created the object
        /// and called AttachInterfaces.
        /// </summary>
        public ULConnectionParms()
            :
                base("5cbf5868-4853-4d63-9061-426b8a3b8469")
        {
        }

        /// <summary>
        /// AxHost calls this override after it creates the COM object. It is the only place ocx is
        /// assigned, so all the property wrappers depend on it having run.
        /// </summary>
        protected override void AttachInterfaces()
        {
            // Any failure, such as the object not supporting IULConnectionParms, is swallowed and
            // leaves ocx null. The problem then appears later as InvalidActiveXStateException on
            // the first property access, not here.
            try
            {
                
                // GetOcx returns the raw COM object. Casting it to a ComImport interface performs
                // a QueryInterface, which throws InvalidCastException if the interface is not
                // supported.
                ocx = (UltraLiteAFLib.IULConnectionParms)this.GetOcx();
                
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Hidden serialization stops the Windows Forms designer from writing this value into
        /// generated code. The DispId attributes number the properties 1 to 12 in declaration
        /// order.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(1)]
        public virtual System.String AdditionalParms
        {
            get
            {
                // The check comes first so that a missing object yields an exception naming the
                // property and the get or set kind, instead of a NullReferenceException.
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AdditionalParms", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                // Reads through the COM interface on every access. Nothing is cached on the
                // managed side, so two reads return whatever the COM object holds at each moment.
                System.String ret = ocx.AdditionalParms;
                System.String returnValue4929890 = (System.String) ret;
                return returnValue4929890;
            }

            set
            {
                if (ocx == null)
                {
                    // The setter runs the same guard but reports PropertySet as the invoke kind,
                    // so the exception shows whether a get or a set was attempted too early.
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AdditionalParms", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                // No validation is done here, so null or empty strings reach the COM object
                // exactly as given.
                ocx.AdditionalParms = param_arg;
                
            }
        }

        /// <summary>
        /// Same guard-then-forward shape as AdditionalParms, with its own name in the exception so
        /// the caller can see which member was used before attachment.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(2)]
        public virtual System.String DatabaseOnDesktop
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnDesktop", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.DatabaseOnDesktop;
                System.String returnValue4929891 = (System.String) ret;
                return returnValue4929891;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnDesktop", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.DatabaseOnDesktop = param_arg;
                
            }
        }

        /// <summary>
        /// Each DatabaseOn property is a separate string on the COM object. The wrapper keeps no
        /// copy, so setting one here changes only that member on ocx.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(3)]
        public virtual System.String DatabaseOnCE
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnCE", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.DatabaseOnCE;
                System.String returnValue4929892 = (System.String) ret;
                return returnValue4929892;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnCE", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.DatabaseOnCE = param_arg;
                
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(4)]
        public virtual System.String DatabaseOnPalm
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnPalm", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.DatabaseOnPalm;
                System.String returnValue4929893 = (System.String) ret;
                return returnValue4929893;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnPalm", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.DatabaseOnPalm = param_arg;
                
            }
        }

        /// <summary>
        /// Typed as a string and passed through unchanged, with no length or format check in this
        /// wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(5)]
        public virtual System.String PalmCreatorID
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PalmCreatorID", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.PalmCreatorID;
                System.String returnValue4929894 = (System.String) ret;
                return returnValue4929894;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PalmCreatorID", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.PalmCreatorID = param_arg;
                
            }
        }

        /// <summary>
        /// The value is a string on both sides of the wrapper, so callers pass text and no numeric
        /// parsing or range check happens here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(6)]
        public virtual System.String CacheSize
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CacheSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.CacheSize;
                System.String returnValue4929895 = (System.String) ret;
                return returnValue4929895;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CacheSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.CacheSize = param_arg;
                
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(7)]
        public virtual System.String ConnectionName
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConnectionName", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.ConnectionName;
                System.String returnValue4929896 = (System.String) ret;
                return returnValue4929896;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConnectionName", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.ConnectionName = param_arg;
                
            }
        }

        /// <summary>
        /// Held only by the COM object. The wrapper stores nothing, so reading it returns the
        /// string ocx reports at that moment.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(8)]
        public virtual System.String EncryptionKey
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EncryptionKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.EncryptionKey;
                System.String returnValue4929897 = (System.String) ret;
                return returnValue4929897;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EncryptionKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.EncryptionKey = param_arg;
                
            }
        }

        /// <summary>
        /// Same pass-through as the other string properties. Null is forwarded as given, and the
        /// getter returns the COM object's current value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(9)]
        public virtual System.String Password
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Password", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.Password;
                System.String returnValue4929898 = (System.String) ret;
                return returnValue4929898;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Password", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.Password = param_arg;
                
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(10)]
        public virtual System.String UserID
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UserID", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.UserID;
                System.String returnValue4929899 = (System.String) ret;
                return returnValue4929899;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UserID", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.UserID = param_arg;
                
            }
        }

        /// <summary>
        /// Read-only: there is no setter, so only the PropertyGet form of the guard exists, and the
        /// text comes from ocx on each read.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(11)]
        public virtual System.String ToString
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ToString", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.ToString;
                System.String returnValue4929900 = (System.String) ret;
                return returnValue4929900;
            }
        }

        /// <summary>
        /// DispId 12 follows the read-only member at 11. This property has the full get and set
        /// pair, like the other database paths.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(12)]
        public virtual System.String DatabaseOnSymbian
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnSymbian", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }

                System.String ret = ocx.DatabaseOnSymbian;
                System.String returnValue4929901 = (System.String) ret;
                return returnValue4929901;
            }

            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DatabaseOnSymbian", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                System.String param_arg = value;
                
                ocx.DatabaseOnSymbian = param_arg;
                
            }
        }
    }
} 



namespace UltraLiteAFLib
{
    /// <summary>
    /// Signed 32-bit forms of HRESULT codes. For example, -2147024894 read as unsigned is
    /// 0x80070002; because the high bit is set, every member is negative. INVALIDOPERATION and
    /// OBJECTDISPOSED share -2146233079, so a comparison against either matches both, and
    /// converting that number back to a name cannot tell them apart.
    /// </summary>
    public enum AFCoreHRESULTS : int
    {
        AF_COR_E_FILENOTFOUND = -2147024894,
        AF_COR_E_DIRECTORYNOTFOUND = -2147024893,
        AF_COR_E_ENDOFSTREAM = -2147024858,
        AF_COR_E_PATHTOOLONG = -2147024690,
        AF_COR_E_ARGUMENTOUTOFRANGE = -2146233086,
        AF_COR_E_INVALIDOPERATION = -2146233079,
        AF_COR_E_OBJECTDISPOSED = -2146233079,
        AF_COR_E_NOTSUPPORTED = -2146233067,
        AF_COR_E_IO = -2146232800,
    }
    
    /// <summary>
    /// ReadWrite equals Read | Write (1 | 2 = 3), so a bitwise AND with Read or with Write gives
    /// the right answer for all three members.
    /// </summary>
    public enum AFFileAccessConstants : int
    {
        afFileAccessRead = 1,
        afFileAccessWrite = 2,
        afFileAccessReadWrite = 3,
    }
    
    /// <summary>
    /// Create is 0, so a default-initialized value of this type means create, not open.
    /// </summary>
    public enum AFFileModeConstants : int
    {
        afFileModeCreate = 0,
        afFileModeOpen = 1,
    }
    
    /// <summary>
    /// Same numbers as AFSeekOriginConstants. IAFStream.Seek takes that other enum, so a value of
    /// this type needs a cast to be passed there.
    /// </summary>
    public enum AFFileSeekOriginConstants : int
    {
        afFileSeekBegin = 0,
        afFileSeekCurrent = 1,
        afFileSeekEnd = 2,
    }
    
    /// <summary>
    /// Key codes from several ranges: ASCII control characters (BS 8, TAB 9, CR 13, ESC 27, DEL
    /// 127), named keys up to 151, and a block from 62976 upward. Several names share a value:
    /// SHIFT and LEFTSHIFT are both 16, NULL and undef are both 0, ALT and LEFTALT are both 63249,
    /// and DEL and F16 are both 127. A switch therefore cannot list both names of such a pair as
    /// separate cases, and Enum.ToString may return either name.
    /// </summary>
    public enum AFKeyCodesConstants : int
    {
        AF_KEY_NULL = 0,
        AF_KEY_BEL = 7,
        AF_KEY_BS = 8,
        AF_KEY_TAB = 9,
        AF_KEY_LF = 10,
        AF_KEY_CR = 13,
        AF_KEY_SPACE = 32,
        AF_KEY_ESC = 27,
        AF_KEY_DEL = 127,
        /// <summary>
        /// The mouse-button codes 1 to 4 share this enum with the key codes, so a value alone is
        /// taken from one numbering for both buttons and keys.
        /// </summary>
        AF_KEY_LBUTTON = 1,
        AF_KEY_RBUTTON = 2,
        AF_KEY_CANCEL = 3,
        AF_KEY_MBUTTON = 4,
        AF_KEY_CLEAR = 12,
        AF_KEY_SHIFT = 16,
        AF_KEY_LEFTSHIFT = 16,
        AF_KEY_CTRL = 17,
        AF_KEY_LEFTCTRL = 17,
        AF_KEY_MENU = 18,
        AF_KEY_PAUSE = 19,
        AF_KEY_CAPS = 20,
        AF_KEY_PGUP = 33,
        AF_KEY_PGDN = 34,
        AF_KEY_END = 35,
        AF_KEY_HOME = 36,
        AF_KEY_LT = 37,
        AF_KEY_UP = 38,
        AF_KEY_RT = 39,
        AF_KEY_DN = 40,
        AF_KEY_SEL1 = 41,
        AF_KEY_PRINT = 42,
        AF_KEY_EXECUTE = 43,
        AF_KEY_SNAPSHOT = 44,
        AF_KEY_INS = 45,
        AF_KEY_DELETE = 46,
        AF_KEY_HELP = 47,
        AF_KEY_NUMPAD0 = 96,
        AF_KEY_NUMPAD1 = 97,
        AF_KEY_NUMPAD2 = 98,
        AF_KEY_NUMPAD3 = 99,
        AF_KEY_NUMPAD4 = 100,
        AF_KEY_NUMPAD5 = 101,
        AF_KEY_NUMPAD6 = 102,
        AF_KEY_NUMPAD7 = 103,
        AF_KEY_NUMPAD8 = 104,
        AF_KEY_NUMPAD9 = 105,
        AF_KEY_MULTIPLY = 106,
        AF_KEY_ADD = 107,
        AF_KEY_SEPARATOR = 108,
        AF_KEY_SUBTRACT = 109,
        AF_KEY_DECIMAL = 110,
        AF_KEY_DIVIDE = 111,
        AF_KEY_F1 = 112,
        AF_KEY_F2 = 113,
        AF_KEY_F3 = 114,
        AF_KEY_F4 = 115,
        AF_KEY_F5 = 116,
        AF_KEY_F6 = 117,
        AF_KEY_F7 = 118,
        AF_KEY_F8 = 119,
        AF_KEY_F9 = 120,
        AF_KEY_F10 = 121,
        AF_KEY_F11 = 122,
        AF_KEY_F12 = 123,
        AF_KEY_F13 = 124,
        AF_KEY_F14 = 125,
        AF_KEY_F15 = 126,
        AF_KEY_F16 = 127,
        AF_KEY_NUMLOCK = 144,
        AF_KEY_SCROLLLOCK = 145,
        AF_KEY_RIGHTSHIFT = 146,
        AF_KEY_RIGHTCTRL = 147,
        AF_KEY_RIGHTALT = 148,
        AF_KEY_FUNCTION = 149,
        AF_KEY_LEFTWIN = 150,
        AF_KEY_RIGHTWIN = 151,
        AF_KEY_undef = 0,
        AF_KEY_ALL = 63232,
        AF_KEY_POWER = 63246,
        AF_KEY_SYNC = 63247,
        AF_KEY_ALT = 63249,
        AF_KEY_LEFTALT = 63249,
        AF_KEY_CMD = 63258,
        AF_KEY_UPLT = 63269,
        AF_KEY_UPRT = 63270,
        AF_KEY_DNRT = 63271,
        AF_KEY_DNLT = 63272,
        AF_KEY_SEL2 = 63273,
        AF_KEY_ANY = 62976,
        AF_KEY_TABLEFT = 62985,
        AF_KEY_BREAK = 63003,
        AF_KEY_GO = 63015,
        AF_KEY_BACK = 63013,
        AF_KEY_SCANTOP = 63009,
        AF_KEY_SCANBOT = 63010,
        /// <summary>
        /// The _BTN members run from 63141 to 63149, with 63148 not named. Each is a separate code
        /// from the plain LT, UP, RT and DN keys in the low range.
        /// </summary>
        AF_KEY_LT_BTN = 63141,
        AF_KEY_UP_BTN = 63142,
        AF_KEY_RT_BTN = 63143,
        AF_KEY_DN_BTN = 63144,
        AF_KEY_SEL1_BTN = 63145,
        AF_KEY_BACK_BTN = 63146,
        AF_KEY_SEL2_BTN = 63147,
        AF_KEY_INS_BTN = 63149,
    }
    
    /// <summary>
    /// Powers of two, so states combine with bitwise OR: SHIFT | CTRL gives 3. The enum has no
    /// Flags attribute, so ToString on a combined value prints the number, e.g. "3", rather than
    /// the member names.
    /// </summary>
    public enum AFKeyStatesConstants : int
    {
        AF_KEYSTATE_SHIFT = 1,
        AF_KEYSTATE_CTRL = 2,
        AF_KEYSTATE_ALT = 4,
    }
    
    public enum AFSeekOriginConstants : int
    {
        afSeekOriginBegin = 0,
        afSeekOriginCurrent = 1,
        afSeekOriginEnd = 2,
    }
    
    /// <summary>
    /// Default is 0, so an uninitialized value selects the default encoding rather than a specific
    /// one.
    /// </summary>
    public enum AFTextEncodingConstants : int
    {
        afTextEncodingDefault = 0,
        afTextEncodingASCII = 1,
        afTextEncodingUnicode = 2,
        afTextEncodingUnicodeBE = 3,
        afTextEncodingUTF7 = 4,
        afTextEncodingUTF8 = 5,
    }
    
    /// <summary>
    /// NATIVE is -1, outside the 0 and 1 used by the two named appearances.
    /// </summary>
    public enum AppearanceConstants : int
    {
        AF_APPEARANCE_NATIVE = -1,
        AF_APPEARANCE_PALMOS = 0,
        AF_APPEARANCE_POCKETPC = 1,
    }
    
    public enum BorderStyleConstants : int
    {
        AF_BORDERSTYLE_NONE = 0,
        AF_BORDERSTYLE_THIN = 1,
        AF_BORDERSTYLE_THICK = 2,
        AF_BORDERSTYLE_MAXIMIZED = 3,
    }
    
    /// <summary>
    /// FILLED is 0, so a default-initialized brush style is filled.
    /// </summary>
    public enum BrushStyleConstants : int
    {
        AF_BRUSH_FILLED = 0,
        AF_BRUSH_EMPTY = 1,
    }
    
    public enum FontFamilyConstants : int
    {
        AF_FONT_FAMILY_UNKNOWN = 0,
        AF_FONT_FAMILY_DECORATIVE = 1,
        AF_FONT_FAMILY_MODERN = 2,
        AF_FONT_FAMILY_ROMAN = 3,
        AF_FONT_FAMILY_SCRIPT = 4,
        AF_FONT_FAMILY_SWISS = 5,
    }
    
    /// <summary>
    /// Bit values like AFKeyStatesConstants: BOLD | ITALIC is 3, and FIXEDWIDTH adds 4, giving 7
    /// with all three.
    /// </summary>
    public enum FontStyleConstants : int
    {
        AF_FONT_STYLE_BOLD = 1,
        AF_FONT_STYLE_ITALIC = 2,
        AF_FONT_STYLE_FIXEDWIDTH = 4,
    }
    
    /// <summary>
    /// Each value is a 24-bit colour whose three bytes are equal: WHITE 16777215 is 0xFFFFFF,
    /// LIGHT_GRAY 11184810 is 0xAAAAAA, DARK_GRAY 5592405 is 0x555555, DARKER_GRAY 4210752 is
    /// 0x404040, and BLACK is 0.
    /// </summary>
    public enum GreyConstantsConstants : int
    {
        BLACK = 0,
        DARKER_GRAY = 4210752,
        DARK_GRAY = 5592405,
        LIGHT_GRAY = 11184810,
        WHITE = 16777215,
    }
    
    /// <summary>
    /// LEFT is 0 and therefore the default. The values run from 0 to 3 without gaps.
    /// </summary>
    public enum HorizontalJustificationConstants : int
    {
        AF_HJUST_LEFT = 0,
        AF_HJUST_RIGHT = 1,
        AF_HJUST_CENTER = 2,
        AF_HJUST_JUSTIFIED = 3,
    }
    
    /// <summary>
    /// ComImport binds this declaration to the existing COM interface with this GUID. TypeLibType
    /// 4160 is 0x1040, the FDual and FDispatchable flags, so calls can go through the vtable or
    /// IDispatch. For vtable calls to reach the right method, the member order here has to match
    /// the COM interface's vtable order.
    /// </summary>
    [Guid("F778841A-C908-4134-8880-583E9C230C9D")]
    [TypeLibType((short)4160)]
    [ComImport()]
    public interface IAFStream 
    {
        /// <summary>
        /// VariantBool marshals a COM VARIANT_BOOL, where true is -1 and false is 0, into a managed
        /// bool.
        /// </summary>
        [DispId(1)]
        System.Boolean CanSeek
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        System.Boolean CanRead
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(2)]
            get;
        }
        
        [DispId(3)]
        System.Boolean CanWrite
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(3)]
            get;
        }
        
        /// <summary>
        /// Length and Position are 32-bit ints, so sizes and offsets beyond int.MaxValue cannot be
        /// expressed through this interface.
        /// </summary>
        [DispId(4)]
        int Length
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            get;
        }
        
        [DispId(5)]
        int Position
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [param: In]
            set;
        }
        
        /// <summary>
        /// Seek takes an offset relative to the chosen origin and returns an int from the COM side,
        /// unlike IBasicStream.Seek, which takes an absolute position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        int Seek([In] int offset, [In] AFSeekOriginConstants origin);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void SetLength([In] int value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void Close();
        
        /// <summary>
        /// The buffer is a 32-bit integer passed by value, not a managed array, so the COM side
        /// receives only that number together with offset and count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        int Read([In] int buffer, [In] int offset, [In] int count);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        int ReadByte();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void Flush();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int Write([In] int buffer, [In] int offset, [In] int count);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void WriteByte([In] byte aByte);
    
    }

    /// <summary>
    /// Another dual dispatch interface with the same TypeLibType flags. Compared with IAFStream it
    /// adds CanResize, Realized, Size and AtEnd, and its Position has only a getter, so moving
    /// within the stream goes through Seek.
    /// </summary>
    [Guid("036A0786-A77D-4FD2-92BC-0CCBFBD99A48")]
    [TypeLibType((short)4160)]
    [ComImport()]
    public interface IBasicStream 
    {
        [DispId(1)]
        System.Boolean CanRead
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        System.Boolean CanWrite
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(2)]
            get;
        }
        
        [DispId(3)]
        System.Boolean CanSeek
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(3)]
            get;
        }
        
        [DispId(4)]
        System.Boolean CanResize
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(4)]
            get;
        }
        
        [DispId(5)]
        System.Boolean Realized
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(5)]
            get;
        }
        
        [DispId(6)]
        int Size
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            get;
        }
        
        [DispId(7)]
        System.Boolean AtEnd
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            [DispId(7)]
            get;
        }
        
        [DispId(8)]
        int Position
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            get;
        }
        
        /// <summary>
        /// Seek takes an absolute position and returns nothing, unlike IAFStream.Seek with its
        /// origin and returned int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void Seek([In] int pos);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void Resize([In] int Size);
        
        /// <summary>
        /// ReadBinary and WriteBinary take their buffer as an int plus a byte count and return
        /// void, so these calls give the caller no count of bytes actually moved.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void ReadBinary([In] int outBuf, [In] int Size);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void WriteBinary([In] int inBuf, [In] int Size);
    }    
}
