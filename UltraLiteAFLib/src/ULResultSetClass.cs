 using System;
 using System.Runtime.InteropServices;
 using GenericMarshaler;

namespace UltraLiteAFLib
{
    /// <summary>
    /// A CoClass for a result set.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("B072EC8C-D5C3-455B-BE59-846466220A0A")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class ULResultSetClass : IULResultSet,ULResultSet
    {

        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_Close']/*"/>
        [DispId(5)]
        public virtual extern void Close();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MoveBeforeFirst']/*"/>
        [DispId(6)]
        public virtual extern void MoveBeforeFirst();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MoveFirst']/*"/>
        [DispId(7)]
        public virtual extern bool MoveFirst();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MoveLast']/*"/>
        [DispId(8)]
        public virtual extern bool MoveLast();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MoveAfterLast']/*"/>
        [DispId(9)]
        public virtual extern void MoveAfterLast();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MoveNext']/*"/>
        [DispId(10)]
        public virtual extern bool MoveNext();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MovePrevious']/*"/>
        [DispId(11)]
        public virtual extern bool MovePrevious();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_MoveRelative']/*"/>
        [DispId(12)]
        public virtual extern bool MoveRelative([In]int index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_IsNull']/*"/>
        [DispId(13)]
        public virtual extern bool IsNull([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetLong']/*"/>
        [DispId(14)]
        public virtual extern int GetLong([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetInteger']/*"/>
        [DispId(15)]
        public virtual extern short GetInteger([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetDatetime']/*"/>
        [DispId(16)]
        public virtual extern DateTime GetDatetime([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetReal']/*"/>
        [DispId(17)]
        public virtual extern float GetReal([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetDouble']/*"/>
        [DispId(18)]
        public virtual extern double GetDouble([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetString']/*"/>
        [DispId(19)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern string GetString([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetByte']/*"/>
        [DispId(20)]
        public virtual extern byte GetByte([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetBoolean']/*"/>
        [DispId(21)]
        public virtual extern bool GetBoolean([In]short index);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetByteChunk']/*"/>
        [DispId(22)]
        public virtual extern bool GetByteChunk(
            [In]short index, [In]int src_offset,
            [In][Out][MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data,
			[In] int data_len, [In][Out]ref int filled_len);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_GetStringChunk']/*"/>
        [DispId(23)]
        public virtual extern bool GetStringChunk([In]short index, [In]int src_offset, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string data, 
			[In] int string_length, [In][Out]ref int filled_len);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_UpdateBegin']/*"/>
        [DispId(24)]
        public virtual extern void UpdateBegin();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_Update']/*"/>
        [DispId(25)]
        public virtual extern void Update();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_Delete']/*"/>
        [DispId(26)]
        public virtual extern void Delete();
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetBoolean']/*"/>
        [DispId(27)]
        public virtual extern void SetBoolean([In]short index, [In]bool value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetByte']/*"/>
        [DispId(28)]
        public virtual extern void SetByte([In]short index, [In]byte value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetByteChunk']/*"/>
        [DispId(29)]
        public virtual extern void SetByteChunk([In]short index, [In][Out][MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, 
			[In]int data_len);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetDatetime']/*"/>
        [DispId(30)]
        public virtual extern void SetDatetime([In]short index, [In]DateTime value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetDouble']/*"/>
        [DispId(31)]
        public virtual extern void SetDouble([In]short index, [In]double value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetInteger']/*"/>
        [DispId(32)]
        public virtual extern void SetInteger([In]short index, [In]short value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetLong']/*"/>
        [DispId(33)]
        public virtual extern void SetLong([In]short index, [In]int value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetString']/*"/>
        [DispId(34)]
        public virtual extern void SetString([In]short index, [In][MarshalAs(UnmanagedType.BStr)] string value);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_AppendByteChunk']/*"/>
        [DispId(35)]
        public virtual extern void AppendByteChunk([In]short index, [In][Out][MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="GenericMarshaler.GenericInOutMarshaler")] ref byte[] data,
			[In]int data_len);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_AppendStringChunk']/*"/>
        [DispId(36)]
        public virtual extern void AppendStringChunk([In]short index, [In][MarshalAs(UnmanagedType.BStr)] string data);
        /// <include file="UltraLiteCommentInclude.xml" path="comments/comment[@name='ResultSet_SetNull']/*"/>
        [DispId(37)]
        public virtual extern void SetNull([In]		short index);

    }
}
