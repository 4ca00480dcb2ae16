/*
 * Declares managed views of COM interfaces for publication, table, result-set and index schema
 * queries, cursor movement and typed column reads and writes, synchronization parameters, a
 * synchronization-event callback, and a canvas with three settable properties. Every interface is
 * a ComImport declaration with no managed bodies. Casting a COM object to one of them makes the
 * runtime query the object for that interface's Guid, and each later call is forwarded to the
 * object. Strings cross as BSTRs, the byte-array chunk methods go through a custom marshaler named
 * by string, and a failing HRESULT surfaces as an exception rather than a return code. Member
 * order fixes vtable slots for early-bound calls and DispIds serve late-bound ones, so neither may
 * be reordered or renumbered.
 */
namespace UltraLiteAFLib
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The Guid must match the interface id the COM object answers to; if the object does not
    /// support it, casting a reference to this type throws InvalidCastException instead of
    /// returning null.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D9584F7A-6E25-45B2-AE25-D7AB536A805F")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULPublicationSchema
    {
        
        /// <summary>
        /// The table name is copied into a BSTR for the call, and the bool result comes back as a
        /// VARIANT_BOOL, which is how COM interop marshals bool by default. Late-bound callers
        /// reach this method through DispId 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool ContainsTable([System.Runtime.InteropServices.InAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
    }

    /// <summary>
    /// Groups cursor movement, typed getters and setters indexed by a short column number, and
    /// chunked access to long byte and string values. Declaration order sets the vtable slots, so a
    /// new member can only be appended after SetNull.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8DF90194-B949-41A7-88E0-C38BC16E3080")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULResultSet
    {
        
        /// <summary>
        /// PreserveSig is not set, so a failing HRESULT from Close is thrown as an exception; a
        /// finally block that calls Close can therefore throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void Close();
        
        /// <summary>
        /// Returns nothing, like MoveAfterLast, while MoveFirst, MoveLast, MoveNext, MovePrevious
        /// and MoveRelative each hand back a bool from the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void MoveBeforeFirst();
        
        /// <summary>
        /// The bool is produced by the COM object and marshaled from VARIANT_BOOL; this declaration
        /// adds nothing to its meaning.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        bool MoveFirst();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        bool MoveLast();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void MoveAfterLast();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        bool MoveNext();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        bool MovePrevious();
        
        /// <summary>
        /// The offset is a signed 32-bit int, so a negative value such as -2 passes through
        /// unchanged, whereas every column argument in this interface is a 16-bit short.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        bool MoveRelative([System.Runtime.InteropServices.InAttribute()] int index);
        
        /// <summary>
        /// Column numbers are short, so 40000 does not compile without a cast, and an unchecked
        /// (short)40000 wraps to -25536 (40000 - 65536) before it reaches the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        bool IsNull([System.Runtime.InteropServices.InAttribute()] short index);
        
        /// <summary>
        /// GetLong returns a 32-bit int and GetInteger a 16-bit short, so the names follow COM
        /// sizes, not C#. A value of 100000 fits GetLong but lies outside GetInteger's range of
        /// -32768 to 32767.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        int GetLong([System.Runtime.InteropServices.InAttribute()] short index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        short GetInteger([System.Runtime.InteropServices.InAttribute()] short index);
        
        /// <summary>
        /// COM interop marshals System.DateTime as an OLE Automation DATE by default, so the
        /// returned value is converted from that form on the way back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        System.DateTime GetDatetime([System.Runtime.InteropServices.InAttribute()] short index);
        
        /// <summary>
        /// Returns a 32-bit float, while GetDouble just below returns a 64-bit double for the same
        /// kind of column argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        float GetReal([System.Runtime.InteropServices.InAttribute()] short index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        double GetDouble([System.Runtime.InteropServices.InAttribute()] short index);
        
        /// <summary>
        /// The marshaler copies the returned BSTR into a managed string and releases the native
        /// copy, so the caller has nothing to free.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetString([System.Runtime.InteropServices.InAttribute()] short index);
        
        /// <summary>
        /// Returns an unsigned byte, so the result always lies between 0 and 255.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        byte GetByte([System.Runtime.InteropServices.InAttribute()] short index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        bool GetBoolean([System.Runtime.InteropServices.InAttribute()] short index);
        
        /// <summary>
        /// The array is passed by ref through the custom marshaler, which the runtime resolves by
        /// the type name in MarshalType when the call is marshaled, so a load failure of that type
        /// shows up here rather than when the interface is loaded. data_len is passed separately
        /// from the array's own length, and filled_len is a ref int, so the caller must supply a
        /// variable and read the count the COM object writes back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        bool GetByteChunk([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] int src_offset, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [System.Runtime.InteropServices.InAttribute()] int data_len, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref int filled_len);
        
        /// <summary>
        /// Unlike GetByteChunk, the buffer is a ref string marshaled as a BSTR rather than through
        /// the custom marshaler. string_length travels separately and filled_len is written back
        /// through ref.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        bool GetStringChunk([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] int src_offset, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string data, [System.Runtime.InteropServices.InAttribute()] int string_length, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref int filled_len);
        
        /// <summary>
        /// Takes no arguments and returns nothing; like every void member here, it reports a COM
        /// failure only as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        void UpdateBegin();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        void Update();
        
        /// <summary>
        /// Acts on the result set's current COM-side state, since no row or column argument is
        /// passed; failure arrives as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        void Delete();
        
        /// <summary>
        /// The bool argument is marshaled as a VARIANT_BOOL, matching GetBoolean's return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        void SetBoolean([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] bool value);
        
        /// <summary>
        /// Accepts only 0 to 255, so a caller holding 300 must reduce it; unchecked (byte)300
        /// becomes 44 (300 - 256).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        void SetByte([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] byte value);
        
        /// <summary>
        /// The data is declared ref and In/Out even though it is a setter, so the caller must pass
        /// an array variable rather than an expression, and the custom marshaler may copy it back
        /// after the call. data_len is given separately from data.Length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        void SetByteChunk([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [System.Runtime.InteropServices.InAttribute()] int data_len);
        
        /// <summary>
        /// The DateTime is converted to an OLE Automation DATE for the call, the same conversion
        /// GetDatetime undoes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        void SetDatetime([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] System.DateTime value);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        void SetDouble([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] double value);
        
        /// <summary>
        /// The value is a short, so 40000 will not compile here and SetLong, which takes a 32-bit
        /// int, has to be used instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        void SetInteger([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] short value);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        void SetLong([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] int value);
        
        /// <summary>
        /// The marshaler allocates a BSTR copy of the string for the duration of the call and frees
        /// it afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        void SetString([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string value);
        
        /// <summary>
        /// Same parameter shape and custom marshaler as SetByteChunk, including the ref array and
        /// separate data_len, but under DispId 35.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        void AppendByteChunk([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [System.Runtime.InteropServices.InAttribute()] int data_len);
        
        /// <summary>
        /// Unlike GetStringChunk, the string goes by value with no length argument, so the whole
        /// managed string is sent as one BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        void AppendStringChunk([System.Runtime.InteropServices.InAttribute()] short index, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string data);
        
        /// <summary>
        /// Takes only the short column number and returns nothing; the last vtable slot of this
        /// interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        void SetNull([System.Runtime.InteropServices.InAttribute()] short index);
    }

    /// <summary>
    /// Exposes column metadata through accessor-style methods that each take a short column number
    /// or a column name. The SpecialName attribute and the get_ prefix mark them as accessors, but
    /// C# code calls them as ordinary methods with an argument.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D3CBD3F8-F6C8-4285-8BE5-15584D1ACE93")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULResultSetSchema
    {
        
        /// <summary>
        /// Called as get_ColumnSize(col), with a short column number in and a short size out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        short get_ColumnSize([System.Runtime.InteropServices.InAttribute()] short col);
        
        /// <summary>
        /// Scale is returned as a short; a failing call throws rather than returning a sentinel
        /// value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        short get_ColumnScale([System.Runtime.InteropServices.InAttribute()] short col);
        
        /// <summary>
        /// Same shape as get_ColumnScale, a short in and a short out, under DispId 5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        short get_ColumnPrecision([System.Runtime.InteropServices.InAttribute()] short col);
        
        /// <summary>
        /// The column name comes back as a BSTR that the marshaler turns into a managed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ColumnName([System.Runtime.InteropServices.InAttribute()] short col);
        
        /// <summary>
        /// Goes the other way from get_ColumnName: a BSTR name goes in and a short column number
        /// comes out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        short get_ColumnID([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
        
        /// <summary>
        /// Despite the parameter's name, the argument is a short column number, like the other
        /// accessors in this interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ColumnBaseName([System.Runtime.InteropServices.InAttribute()] short name);
        
        /// <summary>
        /// As with get_ColumnBaseName, the parameter named name is a short, not a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ColumnBaseTableName([System.Runtime.InteropServices.InAttribute()] short name);
    }

    /// <summary>
    /// Declares only DispIds 14 and 15; DispIds need not start at 1 or be contiguous, and a
    /// late-bound caller must use these exact values.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0287E379-B8CD-40D9-A172-038167D5FFB8")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULSyncParms
    {
        
        /// <summary>
        /// Each call passes one BSTR string; the list is built up one call at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void AddAuthenticationParm([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string newParm);
        
        /// <summary>
        /// Takes no arguments; a COM-side failure is thrown as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        void ClearAuthenticationParms();
    }

    /// <summary>
    /// Every member returns void and takes only In parameters, so data flows only into whatever
    /// object implements it. A managed implementation has to keep this member order and these
    /// DispIds so that calls arrive at the right methods.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D53BABAD-0FED-4E33-87CB-DFBB5D16DFF9")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULSyncEvent
    {
        
        /// <summary>
        /// New state comes first and old state second; binding is by position, so an implementation
        /// that swaps the two parameters silently receives them reversed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void OnStateChange([System.Runtime.InteropServices.InAttribute()] UltraLiteAFLib.ULSyncState newState, [System.Runtime.InteropServices.InAttribute()] UltraLiteAFLib.ULSyncState oldState);
        
        /// <summary>
        /// Both arguments are 32-bit ints, the index first and the count second.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void OnTableChange([System.Runtime.InteropServices.InAttribute()] int newTableIndex, [System.Runtime.InteropServices.InAttribute()] int numTables);
        
        /// <summary>
        /// OnReceive and OnSend have identical parameter lists of byte, insert, update and delete
        /// counts, all 32-bit ints; only DispId 3 versus 4 and the vtable slot separate them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void OnReceive([System.Runtime.InteropServices.InAttribute()] int nBytes, [System.Runtime.InteropServices.InAttribute()] int nInserts, [System.Runtime.InteropServices.InAttribute()] int nUpdates, [System.Runtime.InteropServices.InAttribute()] int nDeletes);
        
        /// <summary>
        /// Counts arrive in the same order as OnReceive's: bytes, then inserts, updates and
        /// deletes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void OnSend([System.Runtime.InteropServices.InAttribute()] int nBytes, [System.Runtime.InteropServices.InAttribute()] int nInserts, [System.Runtime.InteropServices.InAttribute()] int nUpdates, [System.Runtime.InteropServices.InAttribute()] int nDeletes);
        
        /// <summary>
        /// Carries no arguments, so an implementer learns nothing from it beyond the call itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void OnWaiting();
    }

    /// <summary>
    /// Shares many member names with IULResultSet but not their DispIds: Close is 7 here and 5
    /// there, and the positioning members are each shifted by 2. UpdateBegin is 17 here against 24
    /// there. A DispId must never be copied from one interface to the other. Typed column access is
    /// not declared here; the Column method returns a ULColumn instead.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("492B180D-B988-4E4F-97BF-FD7D4360AF01")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULTable
    {
        
        /// <summary>
        /// Both names have C# default values, which the compiler writes into each calling site, so
        /// changing a default only reaches callers once they are recompiled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void Open([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string index_name = "", [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string persistent_name = "");
        
        /// <summary>
        /// Has DispId 7 here against 5 on IULResultSet.Close; a failing HRESULT becomes an
        /// exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void Close();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void MoveBeforeFirst();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        bool MoveFirst();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        bool MoveLast();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void MoveAfterLast();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        bool MoveNext();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        bool MovePrevious();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        bool MoveRelative([System.Runtime.InteropServices.InAttribute()] int index);
        
        /// <summary>
        /// InsertBegin and Insert sit at adjacent DispIds 15 and 16, and neither takes an argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        void InsertBegin();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        void Insert();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        void UpdateBegin();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        void Update();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        void Delete();
        
        /// <summary>
        /// Takes no arguments, like FindBegin, and sits just before the two Lookup calls that take
        /// a column count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        void LookupBegin();
        
        /// <summary>
        /// The default 32767 equals short.MaxValue, the largest column number the short-typed
        /// members accept, yet the parameter is an int, so larger explicit values still compile.
        /// Like Open's defaults, it is baked into each calling site.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        bool LookupForward([System.Runtime.InteropServices.InAttribute()] int num_cols = 32767);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        bool LookupBackward([System.Runtime.InteropServices.InAttribute()] int num_cols = 32767);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        void FindBegin();
        
        /// <summary>
        /// FindFirst, FindLast, FindNext and FindPrevious all share the int num_cols parameter and
        /// the 32767 default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        bool FindFirst([System.Runtime.InteropServices.InAttribute()] int num_cols = 32767);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        bool FindLast([System.Runtime.InteropServices.InAttribute()] int num_cols = 32767);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        bool FindNext([System.Runtime.InteropServices.InAttribute()] int num_cols = 32767);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        bool FindPrevious([System.Runtime.InteropServices.InAttribute()] int num_cols = 32767);
        
        /// <summary>
        /// Truncate and DeleteAllRows are both void and argument-free, at DispIds 28 and 29; only
        /// the DispId and slot tell them apart at the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        void Truncate();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        void DeleteAllRows();
        /// <summary>
        /// The returned interface pointer is wrapped by the runtime as a ULColumn, and a null
        /// pointer comes back as null. The column name travels as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        UltraLiteAFLib.ULColumn Column([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
    }

    /// <summary>
    /// Maps between short ids and BSTR names for indexes and columns and answers publication
    /// questions for the table.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("59B81DDA-316F-4FE2-A8D9-4047D2B0D8F3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IULTableSchema
    {
        
        /// <summary>
        /// Returns a ULIndexSchema wrapper around the interface pointer the COM object returns for
        /// the given index name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        UltraLiteAFLib.ULIndexSchema GetIndex([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetIndexName([System.Runtime.InteropServices.InAttribute()] short id);
        
        /// <summary>
        /// Takes a short id and returns a name; GetColumnID at DispId 12 takes a name and returns a
        /// short id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetColumnName([System.Runtime.InteropServices.InAttribute()] short id);
        
        /// <summary>
        /// The publication name goes in as a BSTR and a VARIANT_BOOL comes back as bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        bool InPublication([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
        
        /// <summary>
        /// Both the publication name and the returned predicate are BSTRs, each copied by the
        /// marshaler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetPublicationPredicate([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pub_name);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        short GetColumnID([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
    }

    /// <summary>
    /// Declares three read-write properties and no methods. Each accessor carries the same DispId
    /// as its property, so a late-bound get and put both resolve to one id.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8FFCF811-A502-4671-BBC7-5AFD71418F04")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IWin32Canvas
    {
        
        /// <summary>
        /// A 32-bit int property whose get and set share DispId 1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int DC
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
            // The param target puts InAttribute on the setter's implicit value parameter, so the
            // value goes to the COM object only.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// A short property, so a value such as 33000 needs a cast, and unchecked (short)33000
        /// wraps to -32536 (33000 - 65536).
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        short xOffsetter
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Same short range and wrapping as xOffsetter, but under DispId 3 for both accessors.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        short yOffsetter
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            get;
            // Like the other setters, marks the incoming value as input only.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
}
