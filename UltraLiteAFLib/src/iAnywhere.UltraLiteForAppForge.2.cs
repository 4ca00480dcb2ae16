/*
 * Declares COM interop types for a native text and drawing component: two imported COM interfaces
 * that the runtime binds to native objects, plus integer enumerations passed across that boundary
 * as plain int values. Calls on the interfaces are forwarded by the runtime to the native object,
 * and the managed side keeps no state, so any order or lifetime rules are set by the native
 * implementation. The logical colour enumerations hold negative values in separate blocks, so a
 * value from one family never equals a value from another. The image id and host type enumerations
 * are small non-negative numbers.
 */
namespace UltraLiteAFLib {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid means that casting a runtime callable wrapper to this type makes
    /// the runtime call QueryInterface for that GUID, and an object that lacks the interface causes
    /// an InvalidCastException. TypeLibType 4160 is FDual plus FDispatchable, so the interface can
    /// be reached through its vtable and through IDispatch. No InterfaceType attribute is given, so
    /// the default dual layout applies and each vtable slot follows declaration order. Reordering,
    /// inserting or removing a member, or one accessor of a property, shifts every later slot and
    /// sends calls to the wrong native entry.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(4160)]
    [System.Runtime.InteropServices.GuidAttribute("62D42243-B1A5-47D3-BC92-C8E5AD1EEE0C")]
    public interface IWrappedString {
        
        /// <summary>
        /// The text crosses the boundary as a BSTR. On get, the marshaller copies the returned BSTR
        /// into a new managed string and frees the BSTR. On set, it copies the managed string into
        /// a BSTR that lasts only for the call. A null string travels as a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string WrappedString {
            // Getter and setter carry the same DispId as the property, so late-bound callers tell
            // them apart only by the invoke flag (property get or put). In the vtable they are two
            // separate slots, with get before set.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// A 32-bit value passed by value with no conversion. What each number selects is decided
        /// by the native object; this declaration adds no range check.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int CurrentFont {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// This metric and the three after it are Int16, so only values from -32768 to 32767 can be
        /// returned. Each has only a getter and therefore only one vtable slot; adding a setter
        /// here would move every slot declared after it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        System.Int16 TotalLineCount {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            get;
        }
        
        /// <summary>
        /// Read-only, like TotalLineCount; the native object computes the value when the getter is
        /// called.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        System.Int16 TotalLineHeight {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            get;
        }
        
        /// <summary>
        /// Int16 getter with DispId 5; it has no put accessor, so late-bound writes have no member
        /// to reach.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        System.Int16 VisibleLineCount {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            get;
        }
        
        /// <summary>
        /// Last of the four read-only metrics. Its slot comes right before GetBounds, so their
        /// order must stay as declared.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        System.Int16 VisibleLineHeight {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(6)]
            get;
        }
        
        /// <summary>
        /// Both results come back through out parameters in one call. The native side receives
        /// pointers to two 16-bit integers and writes them, and the marshaller copies the values
        /// back into the caller's variables.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetBounds(out System.Int16 Width, out System.Int16 Height);
        
        /// <summary>
        /// Width and Height are Int16 and passed by value. A larger int has to be narrowed by the
        /// caller, and an unchecked cast wraps it: (short)40000 becomes 40000 - 65536 = -25536,
        /// which the native object then receives as the width.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetBounds([System.Runtime.InteropServices.InAttribute()] System.Int16 Width, [System.Runtime.InteropServices.InAttribute()] System.Int16 Height);
        
        /// <summary>
        /// Takes one line number in and returns four values through out parameters in a single
        /// round trip. Because line is Int16, no line past 32767 can be addressed, and every
        /// returned figure is limited to the same range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetLineInformation([System.Runtime.InteropServices.InAttribute()] System.Int16 line, out System.Int16 startCharacter, out System.Int16 Length, out System.Int16 lineWidth, out System.Int16 lineHeight);
        
        /// <summary>
        /// The canvas is passed as a COM interface pointer (UnmanagedType.Interface), so the native
        /// side receives the pointer for ICanvas itself. The two justification enums are passed as
        /// their underlying integer values, and the offsets are Int16 like the other coordinates
        /// here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Draw([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ICanvas canvas, [System.Runtime.InteropServices.InAttribute()] System.Int16 xOff, [System.Runtime.InteropServices.InAttribute()] System.Int16 yOff, [System.Runtime.InteropServices.InAttribute()] HorizontalJustificationConstants hJustification, [System.Runtime.InteropServices.InAttribute()] VerticalJustificationConstants vJustification);
    }
    
    /// <summary>
    /// Uses the same ComImport, Guid and dual dispatch rules as IWrappedString: casting to it
    /// queries for this GUID, and its single method occupies the first custom vtable slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(4160)]
    [System.Runtime.InteropServices.GuidAttribute("0B1ADB93-E3BE-4007-8002-A40610913AE4")]
    public interface IWritable {
        
        /// <summary>
        /// All three arguments and the result are 32-bit integers passed by value, so no memory is
        /// copied or pinned by the marshaller. The buffer argument reaches the native side exactly
        /// as the caller supplies it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int WriteAvailable([System.Runtime.InteropServices.InAttribute()] int buffer, [System.Runtime.InteropServices.InAttribute()] int offset, [System.Runtime.InteropServices.InAttribute()] int count);
    }
    
    
    /// <summary>
    /// The 27 members run consecutively from int.MinValue (-2147483648) to -2147483622, so a
    /// member's offset is its value minus int.MinValue. For example, WINDOW is -2147483643, which
    /// gives offset 5. The other logical colour families start at int.MinValue plus a multiple of
    /// 16777216: PalmOS at 1 times, NS80 at 2 times, NS60 at 3 times and UIQ at 4 times. Their
    /// ranges therefore never overlap.
    /// </summary>
    public enum LogicalColorConstants {
        
        /// <summary>
        /// This value is exactly int.MinValue. It fits only because the enum's underlying type is
        /// int, and changing that type to a narrower or unsigned one would make it fail to compile.
        /// </summary>
        AF_LOGCOLOR_SCROLLBAR = -2147483648,
        
        AF_LOGCOLOR_BACKGROUND = -2147483647,
        
        AF_LOGCOLOR_ACTIVECAPTION = -2147483646,
        
        AF_LOGCOLOR_INACTIVECAPTION = -2147483645,
        
        AF_LOGCOLOR_MENU = -2147483644,
        
        AF_LOGCOLOR_WINDOW = -2147483643,
        
        AF_LOGCOLOR_WINDOWFRAME = -2147483642,
        
        AF_LOGCOLOR_MENUTEXT = -2147483641,
        
        AF_LOGCOLOR_WINDOWTEXT = -2147483640,
        
        AF_LOGCOLOR_CAPTIONTEXT = -2147483639,
        
        AF_LOGCOLOR_ACTIVEBORDER = -2147483638,
        
        AF_LOGCOLOR_INACTIVEBORDER = -2147483637,
        
        AF_LOGCOLOR_WORKSPACE = -2147483636,
        
        AF_LOGCOLOR_HIGHLIGHT = -2147483635,
        
        AF_LOGCOLOR_HIGHLIGHTTEXT = -2147483634,
        
        AF_LOGCOLOR_BUTTONFACE = -2147483633,
        
        AF_LOGCOLOR_BUTTONSHADOW = -2147483632,
        
        AF_LOGCOLOR_GRAYTEXT = -2147483631,
        
        AF_LOGCOLOR_BUTTONTEXT = -2147483630,
        
        AF_LOGCOLOR_INACTIVECAPTIONTEXT = -2147483629,
        
        AF_LOGCOLOR_BUTTONHIGHLIGHT = -2147483628,
        
        AF_LOGCOLOR_BUTTONDARKSHADOW = -2147483627,
        
        AF_LOGCOLOR_BUTTONLIGHTSHADOW = -2147483626,
        
        AF_LOGCOLOR_INFOBACKGROUND = -2147483625,
        
        AF_LOGCOLOR_INFOTEXT = -2147483624,
        
        AF_LOGCOLOR_SELECTED = -2147483623,
        
        AF_LOGCOLOR_SELECTEDTEXT = -2147483622,
    }
    
    /// <summary>
    /// Three values, -1, 0 and 1, held in an int enum. Zero is FLAT, so a field of this type that
    /// is never set defaults to FLAT.
    /// </summary>
    public enum OldAppearanceConstants {
        
        AF_APPEARANCE_OLDNATIVE = -1,
        
        AF_APPEARANCE_FLAT = 0,
        
        AF_APPEARANCE_3D = 1,
    }
    
    /// <summary>
    /// The 59 members sit at offsets 0 to 58 above the base -2097152000. NS80 uses the same names
    /// at the same offsets, as do the first 59 UIQ members. To map a colour between these families,
    /// keep the offset and change the base. For example, NS60 CONTROLTEXT is -2097151997 (offset
    /// 3), and NS80 CONTROLTEXT is -2113929216 + 3 = -2113929213.
    /// </summary>
    public enum LogicalColorNS60Constants {
        
        /// <summary>
        /// The base value of this family, at offset 0. Every other member's offset is measured from
        /// this value.
        /// </summary>
        AF_LOGCOLOR_NS60_WINDOWBACKGROUND = -2097152000,
        
        AF_LOGCOLOR_NS60_WINDOWTEXT = -2097151999,
        
        AF_LOGCOLOR_NS60_CONTROLBACKGROUND = -2097151998,
        
        AF_LOGCOLOR_NS60_CONTROLTEXT = -2097151997,
        
        AF_LOGCOLOR_NS60_CONTROLSURROUNDBACKGROUND = -2097151996,
        
        AF_LOGCOLOR_NS60_CONTROLSURROUNDTEXT = -2097151995,
        
        AF_LOGCOLOR_NS60_CONTROLHIGHLIGHTBACKGROUND = -2097151994,
        
        AF_LOGCOLOR_NS60_CONTROLHIGHLIGHTTEXT = -2097151993,
        
        AF_LOGCOLOR_NS60_CONTROLDIMMEDBACKGROUND = -2097151992,
        
        AF_LOGCOLOR_NS60_CONTROLDIMMEDTEXT = -2097151991,
        
        AF_LOGCOLOR_NS60_CONTROLDIMMEDHIGHLIGHTBACKGROUND = -2097151990,
        
        AF_LOGCOLOR_NS60_CONTROLDIMMEDHIGHLIGHTTEXT = -2097151989,
        
        AF_LOGCOLOR_NS60_DIALOGBACKGROUND = -2097151988,
        
        AF_LOGCOLOR_NS60_DIALOGTEXT = -2097151987,
        
        AF_LOGCOLOR_NS60_DIALOGTITLE = -2097151986,
        
        AF_LOGCOLOR_NS60_DIALOGTITLEPRESSED = -2097151985,
        
        AF_LOGCOLOR_NS60_DIALOGTITLETEXT = -2097152000,
        
        AF_LOGCOLOR_NS60_DIALOGTITLETEXTPRESSED = -2097151983,
        
        AF_LOGCOLOR_NS60_MENUBARBACKGROUND = -2097151982,
        
        AF_LOGCOLOR_NS60_MENUBARTEXT = -2097151981,
        
        AF_LOGCOLOR_NS60_MENUBARTITLEBACKGROUND = -2097151980,
        
        AF_LOGCOLOR_NS60_MENUBARTITLETEXT = -2097151979,
        
        AF_LOGCOLOR_NS60_MENUPANEBACKGROUND = -2097151978,
        
        AF_LOGCOLOR_NS60_MENUPANETEXT = -2097151977,
        
        AF_LOGCOLOR_NS60_MENUPANEHIGHLIGHT = -2097151976,
        
        AF_LOGCOLOR_NS60_MENUPANETEXTHIGHLIGHT = -2097151975,
        
        AF_LOGCOLOR_NS60_MENUPANEDIMMEDHIGHLIGHT = -2097151974,
        
        AF_LOGCOLOR_NS60_MENUPANEDIMMEDTEXT = -2097151973,
        
        AF_LOGCOLOR_NS60_MENUPANEDIMMEDTEXTHIGHLIGHT = -2097151972,
        
        AF_LOGCOLOR_NS60_BUTTONFACECLEAR = -2097151971,
        
        AF_LOGCOLOR_NS60_BUTTONFACESET = -2097151970,
        
        AF_LOGCOLOR_NS60_BUTTONFACESETPRESSED = -2097151969,
        
        AF_LOGCOLOR_NS60_BUTTONFACECLEARPRESSED = -2097151968,
        
        AF_LOGCOLOR_NS60_BUTTONTEXT = -2097151967,
        
        AF_LOGCOLOR_NS60_BUTTONTEXTPRESSED = -2097151966,
        
        AF_LOGCOLOR_NS60_BUTTONTEXTDIMMED = -2097151965,
        
        AF_LOGCOLOR_NS60_MSGWINFOREGROUND = -2097151964,
        
        AF_LOGCOLOR_NS60_MSGWINBACKGROUND = -2097151963,
        
        AF_LOGCOLOR_NS60_SCROLLBARBORDER = -2097151962,
        
        AF_LOGCOLOR_NS60_SCROLLBARSHAFT = -2097151961,
        
        AF_LOGCOLOR_NS60_SCROLLBARSHAFTDIMMED = -2097151960,
        
        AF_LOGCOLOR_NS60_SCROLLBARSHAFTPRESSED = -2097151959,
        
        AF_LOGCOLOR_NS60_SCROLLBARNOSHAFTORTHUMB = -2097151958,
        
        AF_LOGCOLOR_NS60_SCROLLBUTTONICON = -2097151957,
        
        AF_LOGCOLOR_NS60_SCROLLBUTTONICONPRESSED = -2097151956,
        
        AF_LOGCOLOR_NS60_SCROLLBUTTONICONDIMMED = -2097151955,
        
        AF_LOGCOLOR_NS60_SCROLLBUTTONTHUMBBACKGROUND = -2097151954,
        
        AF_LOGCOLOR_NS60_SCROLLBUTTONTHUMBBACKGROUNDPRESSED = -2097151953,
        
        AF_LOGCOLOR_NS60_SCROLLTHUMBDIMMED = -2097151952,
        
        AF_LOGCOLOR_NS60_SCROLLTHUMBEDGE = -2097151951,
        
        AF_LOGCOLOR_NS60_TOOLBARBACKGROUND = -2097151950,
        
        AF_LOGCOLOR_NS60_TOOLBARTEXT = -2097151949,
        
        AF_LOGCOLOR_NS60_STATUSPANEBACKGROUND = -2097151948,
        
        AF_LOGCOLOR_NS60_STATUSPANETEXT = -2097151947,
        
        AF_LOGCOLOR_NS60_LABELTEXT = -2097151946,
        
        AF_LOGCOLOR_NS60_LABELTEXTEMPHASIS = -2097151945,
        
        AF_LOGCOLOR_NS60_LABELDIMMEDTEXT = -2097151944,
        
        AF_LOGCOLOR_NS60_LABELHIGHLIGHTPARTIALEMPHASIS = -2097151943,
        
        AF_LOGCOLOR_NS60_LABELHIGHLIGHTFULLEMPHASIS = -2097151942,
    }
    
    /// <summary>
    /// Has the same 59 names and offsets as the NS60 family, but counted from base -2113929216.
    /// That base is 16777216 lower than NS60's, so the two ranges are disjoint.
    /// </summary>
    public enum LogicalColorNS80Constants {
        
        AF_LOGCOLOR_NS80_WINDOWBACKGROUND = -2113929216,
        
        AF_LOGCOLOR_NS80_WINDOWTEXT = -2113929215,
        
        AF_LOGCOLOR_NS80_CONTROLBACKGROUND = -2113929214,
        
        AF_LOGCOLOR_NS80_CONTROLTEXT = -2113929213,
        
        AF_LOGCOLOR_NS80_CONTROLSURROUNDBACKGROUND = -2113929212,
        
        AF_LOGCOLOR_NS80_CONTROLSURROUNDTEXT = -2113929211,
        
        AF_LOGCOLOR_NS80_CONTROLHIGHLIGHTBACKGROUND = -2113929210,
        
        AF_LOGCOLOR_NS80_CONTROLHIGHLIGHTTEXT = -2113929209,
        
        AF_LOGCOLOR_NS80_CONTROLDIMMEDBACKGROUND = -2113929208,
        
        AF_LOGCOLOR_NS80_CONTROLDIMMEDTEXT = -2113929207,
        
        AF_LOGCOLOR_NS80_CONTROLDIMMEDHIGHLIGHTBACKGROUND = -2113929206,
        
        AF_LOGCOLOR_NS80_CONTROLDIMMEDHIGHLIGHTTEXT = -2113929205,
        
        AF_LOGCOLOR_NS80_DIALOGBACKGROUND = -2113929204,
        
        AF_LOGCOLOR_NS80_DIALOGTEXT = -2113929203,
        
        AF_LOGCOLOR_NS80_DIALOGTITLE = -2113929202,
        
        AF_LOGCOLOR_NS80_DIALOGTITLEPRESSED = -2113929201,
        
        AF_LOGCOLOR_NS80_DIALOGTITLETEXT = -2113929216,
        
        AF_LOGCOLOR_NS80_DIALOGTITLETEXTPRESSED = -2113929199,
        
        AF_LOGCOLOR_NS80_MENUBARBACKGROUND = -2113929198,
        
        AF_LOGCOLOR_NS80_MENUBARTEXT = -2113929197,
        
        AF_LOGCOLOR_NS80_MENUBARTITLEBACKGROUND = -2113929196,
        
        AF_LOGCOLOR_NS80_MENUBARTITLETEXT = -2113929195,
        
        AF_LOGCOLOR_NS80_MENUPANEBACKGROUND = -2113929194,
        
        AF_LOGCOLOR_NS80_MENUPANETEXT = -2113929193,
        
        AF_LOGCOLOR_NS80_MENUPANEHIGHLIGHT = -2113929192,
        
        AF_LOGCOLOR_NS80_MENUPANETEXTHIGHLIGHT = -2113929191,
        
        AF_LOGCOLOR_NS80_MENUPANEDIMMEDHIGHLIGHT = -2113929190,
        
        AF_LOGCOLOR_NS80_MENUPANEDIMMEDTEXT = -2113929189,
        
        AF_LOGCOLOR_NS80_MENUPANEDIMMEDTEXTHIGHLIGHT = -2113929188,
        
        AF_LOGCOLOR_NS80_BUTTONFACECLEAR = -2113929187,
        
        AF_LOGCOLOR_NS80_BUTTONFACESET = -2113929186,
        
        AF_LOGCOLOR_NS80_BUTTONFACESETPRESSED = -2113929185,
        
        AF_LOGCOLOR_NS80_BUTTONFACECLEARPRESSED = -2113929184,
        
        AF_LOGCOLOR_NS80_BUTTONTEXT = -2113929183,
        
        AF_LOGCOLOR_NS80_BUTTONTEXTPRESSED = -2113929182,
        
        AF_LOGCOLOR_NS80_BUTTONTEXTDIMMED = -2113929181,
        
        AF_LOGCOLOR_NS80_MSGWINFOREGROUND = -2113929180,
        
        AF_LOGCOLOR_NS80_MSGWINBACKGROUND = -2113929179,
        
        AF_LOGCOLOR_NS80_SCROLLBARBORDER = -2113929178,
        
        AF_LOGCOLOR_NS80_SCROLLBARSHAFT = -2113929177,
        
        AF_LOGCOLOR_NS80_SCROLLBARSHAFTDIMMED = -2113929176,
        
        AF_LOGCOLOR_NS80_SCROLLBARSHAFTPRESSED = -2113929175,
        
        AF_LOGCOLOR_NS80_SCROLLBARNOSHAFTORTHUMB = -2113929174,
        
        AF_LOGCOLOR_NS80_SCROLLBUTTONICON = -2113929173,
        
        AF_LOGCOLOR_NS80_SCROLLBUTTONICONPRESSED = -2113929172,
        
        AF_LOGCOLOR_NS80_SCROLLBUTTONICONDIMMED = -2113929171,
        
        AF_LOGCOLOR_NS80_SCROLLBUTTONTHUMBBACKGROUND = -2113929170,
        
        AF_LOGCOLOR_NS80_SCROLLBUTTONTHUMBBACKGROUNDPRESSED = -2113929169,
        
        AF_LOGCOLOR_NS80_SCROLLTHUMBDIMMED = -2113929168,
        
        AF_LOGCOLOR_NS80_SCROLLTHUMBEDGE = -2113929167,
        
        AF_LOGCOLOR_NS80_TOOLBARBACKGROUND = -2113929166,
        
        AF_LOGCOLOR_NS80_TOOLBARTEXT = -2113929165,
        
        AF_LOGCOLOR_NS80_STATUSPANEBACKGROUND = -2113929164,
        
        AF_LOGCOLOR_NS80_STATUSPANETEXT = -2113929163,
        
        AF_LOGCOLOR_NS80_LABELTEXT = -2113929162,
        
        AF_LOGCOLOR_NS80_LABELTEXTEMPHASIS = -2113929161,
        
        AF_LOGCOLOR_NS80_LABELDIMMEDTEXT = -2113929160,
        
        AF_LOGCOLOR_NS80_LABELHIGHLIGHTPARTIALEMPHASIS = -2113929159,
        
        AF_LOGCOLOR_NS80_LABELHIGHLIGHTFULLEMPHASIS = -2113929158,
    }
    
    /// <summary>
    /// The first 59 names match NS60 and NS80 at the same offsets from base -2080374784. The family
    /// continues with 14 further members, so it runs to offset 72 (-2080374712).
    /// </summary>
    public enum LogicalColorUIQConstants {
        
        AF_LOGCOLOR_UIQ_WINDOWBACKGROUND = -2080374784,
        
        AF_LOGCOLOR_UIQ_WINDOWTEXT = -2080374783,
        
        AF_LOGCOLOR_UIQ_CONTROLBACKGROUND = -2080374782,
        
        AF_LOGCOLOR_UIQ_CONTROLTEXT = -2080374781,
        
        AF_LOGCOLOR_UIQ_CONTROLSURROUNDBACKGROUND = -2080374780,
        
        AF_LOGCOLOR_UIQ_CONTROLSURROUNDTEXT = -2080374779,
        
        AF_LOGCOLOR_UIQ_CONTROLHIGHLIGHTBACKGROUND = -2080374778,
        
        AF_LOGCOLOR_UIQ_CONTROLHIGHLIGHTTEXT = -2080374777,
        
        AF_LOGCOLOR_UIQ_CONTROLDIMMEDBACKGROUND = -2080374776,
        
        AF_LOGCOLOR_UIQ_CONTROLDIMMEDTEXT = -2080374775,
        
        AF_LOGCOLOR_UIQ_CONTROLDIMMEDHIGHLIGHTBACKGROUND = -2080374774,
        
        AF_LOGCOLOR_UIQ_CONTROLDIMMEDHIGHLIGHTTEXT = -2080374773,
        
        AF_LOGCOLOR_UIQ_DIALOGBACKGROUND = -2080374772,
        
        AF_LOGCOLOR_UIQ_DIALOGTEXT = -2080374771,
        
        AF_LOGCOLOR_UIQ_DIALOGTITLE = -2080374770,
        
        AF_LOGCOLOR_UIQ_DIALOGTITLEPRESSED = -2080374769,
        
        AF_LOGCOLOR_UIQ_DIALOGTITLETEXT = -2080374784,
        
        AF_LOGCOLOR_UIQ_DIALOGTITLETEXTPRESSED = -2080374767,
        
        AF_LOGCOLOR_UIQ_MENUBARBACKGROUND = -2080374766,
        
        AF_LOGCOLOR_UIQ_MENUBARTEXT = -2080374765,
        
        AF_LOGCOLOR_UIQ_MENUBARTITLEBACKGROUND = -2080374764,
        
        AF_LOGCOLOR_UIQ_MENUBARTITLETEXT = -2080374763,
        
        AF_LOGCOLOR_UIQ_MENUPANEBACKGROUND = -2080374762,
        
        AF_LOGCOLOR_UIQ_MENUPANETEXT = -2080374761,
        
        AF_LOGCOLOR_UIQ_MENUPANEHIGHLIGHT = -2080374760,
        
        AF_LOGCOLOR_UIQ_MENUPANETEXTHIGHLIGHT = -2080374759,
        
        AF_LOGCOLOR_UIQ_MENUPANEDIMMEDHIGHLIGHT = -2080374758,
        
        AF_LOGCOLOR_UIQ_MENUPANEDIMMEDTEXT = -2080374757,
        
        AF_LOGCOLOR_UIQ_MENUPANEDIMMEDTEXTHIGHLIGHT = -2080374756,
        
        AF_LOGCOLOR_UIQ_BUTTONFACECLEAR = -2080374755,
        
        AF_LOGCOLOR_UIQ_BUTTONFACESET = -2080374754,
        
        AF_LOGCOLOR_UIQ_BUTTONFACESETPRESSED = -2080374753,
        
        AF_LOGCOLOR_UIQ_BUTTONFACECLEARPRESSED = -2080374752,
        
        AF_LOGCOLOR_UIQ_BUTTONTEXT = -2080374751,
        
        AF_LOGCOLOR_UIQ_BUTTONTEXTPRESSED = -2080374750,
        
        AF_LOGCOLOR_UIQ_BUTTONTEXTDIMMED = -2080374749,
        
        AF_LOGCOLOR_UIQ_MSGWINFOREGROUND = -2080374748,
        
        AF_LOGCOLOR_UIQ_MSGWINBACKGROUND = -2080374747,
        
        AF_LOGCOLOR_UIQ_SCROLLBARBORDER = -2080374746,
        
        AF_LOGCOLOR_UIQ_SCROLLBARSHAFT = -2080374745,
        
        AF_LOGCOLOR_UIQ_SCROLLBARSHAFTDIMMED = -2080374744,
        
        AF_LOGCOLOR_UIQ_SCROLLBARSHAFTPRESSED = -2080374743,
        
        AF_LOGCOLOR_UIQ_SCROLLBARNOSHAFTORTHUMB = -2080374742,
        
        AF_LOGCOLOR_UIQ_SCROLLBUTTONICON = -2080374741,
        
        AF_LOGCOLOR_UIQ_SCROLLBUTTONICONPRESSED = -2080374740,
        
        AF_LOGCOLOR_UIQ_SCROLLBUTTONICONDIMMED = -2080374739,
        
        AF_LOGCOLOR_UIQ_SCROLLBUTTONTHUMBBACKGROUND = -2080374738,
        
        AF_LOGCOLOR_UIQ_SCROLLBUTTONTHUMBBACKGROUNDPRESSED = -2080374737,
        
        AF_LOGCOLOR_UIQ_SCROLLTHUMBDIMMED = -2080374736,
        
        AF_LOGCOLOR_UIQ_SCROLLTHUMBEDGE = -2080374735,
        
        AF_LOGCOLOR_UIQ_TOOLBARBACKGROUND = -2080374734,
        
        AF_LOGCOLOR_UIQ_TOOLBARTEXT = -2080374733,
        
        AF_LOGCOLOR_UIQ_STATUSPANEBACKGROUND = -2080374732,
        
        AF_LOGCOLOR_UIQ_STATUSPANETEXT = -2080374731,
        
        AF_LOGCOLOR_UIQ_LABELTEXT = -2080374730,
        
        AF_LOGCOLOR_UIQ_LABELTEXTEMPHASIS = -2080374729,
        
        AF_LOGCOLOR_UIQ_LABELDIMMEDTEXT = -2080374728,
        
        AF_LOGCOLOR_UIQ_LABELHIGHLIGHTPARTIALEMPHASIS = -2080374727,
        
        AF_LOGCOLOR_UIQ_LABELHIGHLIGHTFULLEMPHASIS = -2080374726,
        
        /// <summary>
        /// EXTRA1 to EXTRA14 take offsets 59 to 72. The NS60 and NS80 families stop at offset 58,
        /// so these members have no counterpart there when mapping by offset.
        /// </summary>
        AF_LOGCOLOR_UIQ_EXTRA1 = -2080374725,
        
        AF_LOGCOLOR_UIQ_EXTRA2 = -2080374724,
        
        AF_LOGCOLOR_UIQ_EXTRA3 = -2080374723,
        
        AF_LOGCOLOR_UIQ_EXTRA4 = -2080374722,
        
        AF_LOGCOLOR_UIQ_EXTRA5 = -2080374721,
        
        AF_LOGCOLOR_UIQ_EXTRA6 = -2080374720,
        
        AF_LOGCOLOR_UIQ_EXTRA7 = -2080374719,
        
        AF_LOGCOLOR_UIQ_EXTRA8 = -2080374718,
        
        AF_LOGCOLOR_UIQ_EXTRA9 = -2080374717,
        
        AF_LOGCOLOR_UIQ_EXTRA10 = -2080374716,
        
        AF_LOGCOLOR_UIQ_EXTRA11 = -2080374715,
        
        AF_LOGCOLOR_UIQ_EXTRA12 = -2080374714,
        
        AF_LOGCOLOR_UIQ_EXTRA13 = -2080374713,
        
        AF_LOGCOLOR_UIQ_EXTRA14 = -2080374712,
    }
    
    /// <summary>
    /// The ids run consecutively from 0 to 31 with no gaps. Values 0 to 27 are the UIQ images, 28
    /// to 30 are NS60 and 31 is NS80. Because of this, each id can serve directly as an index into
    /// a sequence of 32 images.
    /// </summary>
    public enum ImageFactoryIdConstants {
        
        IMAGEFACTORY_UIQ_SCROLL_UP = 0,
        
        IMAGEFACTORY_UIQ_SCROLL_DOWN = 1,
        
        IMAGEFACTORY_UIQ_SCROLL_LEFT = 2,
        
        IMAGEFACTORY_UIQ_SCROLL_RIGHT = 3,
        
        IMAGEFACTORY_UIQ_SCROLL_TABTOP = 4,
        
        IMAGEFACTORY_UIQ_SCROLL_TABBOT = 5,
        
        IMAGEFACTORY_UIQ_SCROLL_TABLEFT = 6,
        
        IMAGEFACTORY_UIQ_SCROLL_TABRIGHT = 7,
        
        IMAGEFACTORY_UIQ_UPARROW = 8,
        
        IMAGEFACTORY_UIQ_DOWNARROW = 9,
        
        IMAGEFACTORY_UIQ_LEFTARROW = 10,
        
        IMAGEFACTORY_UIQ_RIGHTARROW = 11,
        
        IMAGEFACTORY_UIQ_RADIO_DARK = 12,
        
        IMAGEFACTORY_UIQ_RADIO_LIGHT = 13,
        
        IMAGEFACTORY_UIQ_RADIO_SPOT = 14,
        
        IMAGEFACTORY_UIQ_CHECK_DARK = 15,
        
        IMAGEFACTORY_UIQ_CHECK_LIGHT = 16,
        
        IMAGEFACTORY_UIQ_CHECK = 17,
        
        IMAGEFACTORY_UIQ_UPARROW_DISABLED = 18,
        
        IMAGEFACTORY_UIQ_DOWNARROW_DISABLED = 19,
        
        IMAGEFACTORY_UIQ_LEFTARROW_DISABLED = 20,
        
        IMAGEFACTORY_UIQ_RIGHTARROW_DISABLED = 21,
        
        IMAGEFACTORY_UIQ_SLIDER_TICK = 22,
        
        IMAGEFACTORY_UIQ_SLIDER_THUMB_VERT = 23,
        
        IMAGEFACTORY_UIQ_SLIDER_THUMB_HORZ = 24,
        
        IMAGEFACTORY_UIQ_SLIDER_TICK_DISABLED = 25,
        
        IMAGEFACTORY_UIQ_SLIDER_THUMB_VERT_DISABLED = 26,
        
        IMAGEFACTORY_UIQ_SLIDER_THUMB_HORZ_DISABLED = 27,
        
        /// <summary>
        /// The NS60 ids continue the sequence right after the last UIQ id (27), so inserting an id
        /// earlier in the list would renumber these.
        /// </summary>
        IMAGEFACTORY_NS60_CHECK = 28,
        
        IMAGEFACTORY_NS60_RADIO = 29,
        
        IMAGEFACTORY_NS60_SLIDER = 30,
        
        IMAGEFACTORY_NS80_RADIO = 31,
        
        /// <summary>
        /// Equals the number of ids declared before it (32). A new image id must go before this
        /// member, and this value must be raised by one to keep the count correct.
        /// </summary>
        IMAGEFACTORY_NUM_IMAGES = 32,
    }
    
    
    /// <summary>
    /// The 30 members run consecutively from -2130706432 to -2130706403. That is int.MinValue plus
    /// 16777216, so this family sits directly above LogicalColorConstants and below NS80 without
    /// overlapping either.
    /// </summary>
    public enum LogicalColorPalmOSConstants {
        
        AF_LOGCOLOR_PALMOS_OBJECTFRAME = -2130706432,
        
        AF_LOGCOLOR_PALMOS_OBJECTFILL = -2130706431,
        
        AF_LOGCOLOR_PALMOS_OBJECTFOREGROUND = -2130706430,
        
        AF_LOGCOLOR_PALMOS_OBJECTSELECTEDFILL = -2130706429,
        
        AF_LOGCOLOR_PALMOS_OBJECTSELECTEDFOREGROUND = -2130706428,
        
        AF_LOGCOLOR_PALMOS_MENUFRAME = -2130706427,
        
        AF_LOGCOLOR_PALMOS_MENUFILL = -2130706426,
        
        AF_LOGCOLOR_PALMOS_MENUFOREGROUND = -2130706425,
        
        AF_LOGCOLOR_PALMOS_MENUSELECTEDFILL = -2130706424,
        
        AF_LOGCOLOR_PALMOS_MENUSELECTEDFOREGROUND = -2130706423,
        
        AF_LOGCOLOR_PALMOS_FIELDBACKGROUND = -2130706422,
        
        AF_LOGCOLOR_PALMOS_FIELDTEXT = -2130706421,
        
        AF_LOGCOLOR_PALMOS_FIELDTEXTLINES = -2130706420,
        
        AF_LOGCOLOR_PALMOS_FIELDCARET = -2130706419,
        
        AF_LOGCOLOR_PALMOS_FIELDTEXTHIGHLIGHTBACKGROUND = -2130706418,
        
        AF_LOGCOLOR_PALMOS_FIELDTEXTHIGHLIGHTFOREGROUND = -2130706417,
        
        AF_LOGCOLOR_PALMOS_FIELDFEPRAWTEXT = -2130706416,
        
        AF_LOGCOLOR_PALMOS_FIELDFEPRAWBACKGROUND = -2130706415,
        
        AF_LOGCOLOR_PALMOS_FIELDFEPCONVERTEDTEXT = -2130706414,
        
        AF_LOGCOLOR_PALMOS_FIELDFEPCONVERTEDBACKGROUND = -2130706413,
        
        AF_LOGCOLOR_PALMOS_FIELDFEPUNDERLINE = -2130706412,
        
        AF_LOGCOLOR_PALMOS_FORMFRAME = -2130706411,
        
        AF_LOGCOLOR_PALMOS_FORMFILL = -2130706410,
        
        AF_LOGCOLOR_PALMOS_DIALOGFRAME = -2130706409,
        
        AF_LOGCOLOR_PALMOS_DIALOGFILL = -2130706408,
        
        AF_LOGCOLOR_PALMOS_ALERTFRAME = -2130706407,
        
        AF_LOGCOLOR_PALMOS_ALERTFILL = -2130706406,
        
        AF_LOGCOLOR_PALMOS_OK = -2130706405,
        
        AF_LOGCOLOR_PALMOS_CAUTION = -2130706404,
        
        AF_LOGCOLOR_PALMOS_WARNING = -2130706403,
    }
    
    
    /// <summary>
    /// Nine host types numbered in steps of 100, from 100 to 900. Zero is not a member, so a field
    /// of this type that is never set holds a value that matches no host.
    /// </summary>
    public enum IngotHostTypeConstants {
        
        AF_INGOT_HOST_WIN32 = 100,
        
        AF_INGOT_HOST_POCKETPC = 200,
        
        AF_INGOT_HOST_PALMOS = 300,
        
        AF_INGOT_HOST_WINCE_BE300 = 400,
        
        AF_INGOT_HOST_SYMBIAN_NOKIA_S80 = 500,
        
        AF_INGOT_HOST_SYMBIAN_NOKIA_S60 = 600,
        
        AF_INGOT_HOST_SYMBIAN_UIQ208 = 700,
        
        AF_INGOT_HOST_PALMOS_DOUBLE = 800,
        
        AF_INGOT_HOST_POCKETPC_DOUBLE = 900,
    }
}
