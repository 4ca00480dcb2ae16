/*
 * Declares managed views of COM dual interfaces for streams, text readers and writers, images,
 * image loading, memory-mapped files, a hosted component's window and menus, so .NET code can call
 * objects implemented outside this assembly. Each interface carries ComImport and a Guid, and none
 * of its members has a managed body: the runtime routes each call to the COM object. Objects move
 * between these interfaces as interface pointers. The I/O manager hands out memory streams and
 * text readers or writers built over IAFStream, the image loaders read from a mapped file or a
 * stream, and menu events hand back an IMenu together with an item handle. Because the interfaces
 * are dual, each member is reachable both through its vtable slot, which is fixed by declaration
 * order, and through its DispId.
 */
namespace UltraLiteAFLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Works as a factory. Each Create method returns an interface over a buffer, a string or an
    /// existing IAFStream, and CopyStream takes a source and a destination IAFStream and returns an
    /// int.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("6842327C-4E50-4481-B475-2131CE8A4687")]
    public interface IIOManager
    {
        /// <summary>
        /// Keep members in this order. The vtable slots of a ComImport dual interface follow
        /// declaration order, so inserting or moving a member makes early-bound calls reach the
        /// wrong native method. DispIds only keep late-bound callers working.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        int CopyStream([In, MarshalAs(UnmanagedType.Interface)] IAFStream readStream, [In, MarshalAs(UnmanagedType.Interface)] IAFStream writeStream);
        /// <summary>
        /// When a C# caller omits the arguments, DefaultParameterValue supplies Size = -1 and
        /// canGrow = true, and both values are passed as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMemoryStream CreateMemoryStream([In, Optional, DefaultParameterValue(-1)] int Size, [In, Optional, DefaultParameterValue(true)] bool canGrow);
        /// <summary>
        /// The address arrives as an int rather than an IntPtr, so the marshaler passes those 32
        /// bits through unchanged alongside Size and the readOnly flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMemoryStream CreateMemoryStreamFromPointer([In] int ptr, [In] int Size, [In] bool readOnly);
        /// <summary>
        /// The string is marshaled as a BSTR, so a null managed string crosses as a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ITextReader CreateStringReader([In, MarshalAs(UnmanagedType.BStr)] string aString);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStringWriter CreateStringWriter([In, MarshalAs(UnmanagedType.BStr)] string aString);
        /// <summary>
        /// Encoding picks a value from AFTextEncodingConstants, and decodeFromByteOrderMark is the
        /// reader-side counterpart of the writer's writeByteOrderMark flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ITextReader CreateStreamReader([In, MarshalAs(UnmanagedType.Interface)] IAFStream Stream, [In] AFTextEncodingConstants Encoding, [In] bool decodeFromByteOrderMark);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ITextWriter CreateStreamWriter([In, MarshalAs(UnmanagedType.Interface)] IAFStream Stream, [In] AFTextEncodingConstants Encoding, [In] bool writeByteOrderMark);
    }

    /// <summary>
    /// Width and Height are short, so a dimension above 32767 cannot be represented through this
    /// interface.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("56DC0A6C-B962-4DCD-8260-446436CB4A63")]
    public interface IImage
    {
        [DispId(1)]
        short Width { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(2)]
        short Height { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(3)]
        bool Masked { [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
        /// <summary>
        /// TransparentColor is typed uint but tagged stdole.OLE_COLOR so type-library tools keep
        /// its color meaning. The value itself crosses as a raw 32-bit number.
        /// </summary>
        [DispId(4), ComAliasName("stdole.OLE_COLOR")]
        uint TransparentColor { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: ComAliasName("stdole.OLE_COLOR")] get; [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In, ComAliasName("stdole.OLE_COLOR")] set; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void MakeCompatible([In, MarshalAs(UnmanagedType.Interface)] ICanvas canvas);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void Optimize([In, MarshalAs(UnmanagedType.Interface)] ICanvas canvas);
        /// <summary>
        /// GetCanvas returns ICanvas2, while MakeCompatible and Optimize take the plainer ICanvas.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ICanvas2 GetCanvas();
        [DispId(8)]
        IPalette Palette { [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("A7DB6CA8-81B6-4AE1-97AA-DB8E0DBAA5FB")]
    public interface IImageFactory
    {
        /// <summary>
        /// IndexerName exposes this indexer to other .NET languages as a property named image,
        /// while C# callers still write factory[id].
        /// </summary>
        [DispId(1), IndexerName("image")]
        IImage this[[In] int id] { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("9364F668-7170-491B-9F13-23CBDA697F81")]
    public interface IImageLoader
    {
        /// <summary>
        /// Every argument after file is an [In, Out] ref, so the caller's current values are sent
        /// in and whatever the loader writes comes back in the same variables. surface and Palette
        /// travel as int values next to the size, row and mask fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void LoadImageMapped([In, MarshalAs(UnmanagedType.Interface)] IMemoryMappedFile file, [In, Out] ref int surface, [In, Out] ref short Width, [In, Out] ref short Height, [In, Out] ref short rowBytes, [In, Out] ref short Depth, [In, Out] ref int redMask, [In, Out] ref int greenMask, [In, Out] ref int blueMask, [In, Out] ref int Palette);
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("44AA09DF-77D9-4B66-9236-BBBC60C66869")]
    public interface IImageLoader2 : IImageLoader
    {
        /// <summary>
        /// The base method is declared again with new because a derived COM interface in .NET does
        /// not inherit its base's vtable slots. Repeating it first keeps its slot ahead of
        /// LoadImageFromStream, matching the native layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        new void LoadImageMapped([In, MarshalAs(UnmanagedType.Interface)] IMemoryMappedFile file, [In, Out] ref int surface, [In, Out] ref short Width, [In, Out] ref short Height, [In, Out] ref short rowBytes, [In, Out] ref short Depth, [In, Out] ref int redMask, [In, Out] ref int greenMask, [In, Out] ref int blueMask, [In, Out] ref int Palette);
        /// <summary>
        /// Uses the same in/out parameter set as LoadImageMapped, but the source is an IAFStream
        /// instead of an IMemoryMappedFile.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void LoadImageFromStream([In, MarshalAs(UnmanagedType.Interface)] IAFStream Stream, [In, Out] ref int surface, [In, Out] ref short Width, [In, Out] ref short Height, [In, Out] ref short rowBytes, [In, Out] ref short Depth, [In, Out] ref int redMask, [In, Out] ref int greenMask, [In, Out] ref int blueMask, [In, Out] ref int Palette);
    }

    /// <summary>
    /// InitWindow receives an IWindow and GetWindow returns one. The two On methods pass a
    /// host-device value from IngotHostTypeConstants and a design-mode flag.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("59D62092-4C3C-474A-80D5-8906717E555C")]
    public interface IIngot
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void InitWindow([In, MarshalAs(UnmanagedType.Interface)] IWindow ingotWindow);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IWindow GetWindow();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnHostDeviceChanged([In] IngotHostTypeConstants hostDevice);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void OnModeChanged([In] bool designMode);
    }

    /// <summary>
    /// Offers read-only access to ptr and Size, both as int. This is the type that
    /// IImageLoader.LoadImageMapped takes as its source.
    /// </summary>
    [ComImport, Guid("1A6A7C86-5921-4DC0-9D4E-441638DAEC55"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMemoryMappedFile
    {
        [DispId(1)]
        int ptr { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(2)]
        int Size { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
    }

    /// <summary>
    /// Declares its stream members again with its own DispIds 1 to 15 on top of IAFStream. Read and
    /// Write take buffer as an int rather than a managed array, so no array marshaling takes place
    /// and offset and count are passed as plain numbers.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("0EEC2185-D06D-4A09-BBDA-9A25782E9D4E")]
    public interface IMemoryStream : IAFStream
    {
        [DispId(1)]
        bool CanSeek { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(2)]
        bool CanRead { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(3)]
        bool CanWrite { [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(4)]
        int Length { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// Position has both a getter and a setter that share DispId 5, while Seek sets the
        /// position relative to an AFSeekOriginConstants origin.
        /// </summary>
        [DispId(5)]
        int Position { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int Seek([In] int offset, [In] AFSeekOriginConstants origin);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void SetLength([In] int value);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        int Read([In] int buffer, [In] int offset, [In] int count);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        void Flush();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        int Write([In] int buffer, [In] int offset, [In] int count);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        void WriteByte([In] byte aByte);
        /// <summary>
        /// ptr exposes the stream's memory as an int. Capacity is a separate read/write property
        /// from Length, which is set only through SetLength.
        /// </summary>
        [DispId(14)]
        int ptr { [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(15)]
        int Capacity { [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
    }

    /// <summary>
    /// Menu items are addressed by int handles. CreateMenuItem takes a parent handle and returns an
    /// int, and every other member takes a handle to pick the item it reads or changes.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("BA92795A-A83F-4FD4-A613-6518082E33F8")]
    public interface IMenu
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        int CreateMenuItem([In] int parent);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void DestroyMenuItem([In] int handle);
        /// <summary>
        /// C# cannot declare two indexers with the same int parameter. So the item name is the
        /// indexer, shown to other languages as MenuItemName, and the shortcut and enabled state
        /// are exposed as explicit get_/set_ method pairs.
        /// </summary>
        [DispId(3), IndexerName("MenuItemName")]
        string this[[In] int handle] { [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// SpecialName together with the DispId 4 shared by getter and setter marks them as the two
        /// halves of one parameterized property. The setter takes the handle first and the new
        /// value in _propVal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(4)]
        short get_MenuItemShortcut([In] int handle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(4)]
        void set_MenuItemShortcut([In] int handle, [In] short _propVal);
        /// <summary>
        /// Follows the same pattern under DispId 5, with a bool value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(5)]
        bool get_MenuItemEnabled([In] int handle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(5)]
        void set_MenuItemEnabled([In] int handle, [In] bool _propVal);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FireMenu([In] int handle);
    }

    /// <summary>
    /// MenuItemChosen passes both the IMenu and the item handle, so a receiver can read that item's
    /// name, shortcut or enabled state through the menu it was given.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("CA7D5971-CA29-4C14-BC79-3DFFAA3FC955")]
    public interface IMenuEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void MenuItemChosen([In, MarshalAs(UnmanagedType.Interface)] IMenu Menu, [In] int handle);
    }
}
