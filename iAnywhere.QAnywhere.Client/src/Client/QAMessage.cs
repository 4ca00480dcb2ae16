/*
 * Declares the message contract. QAMessage carries header fields, some read-only and some
 * settable, plus named properties of typed values that can be tested for, listed and typed through
 * PropertyType. QATextMessage and QABinaryMessage extend it with a text body or with a stream of
 * typed reads and writes, and each has a Reset. MessageProperties holds the name of a property the
 * store sets.
 */
using System;
using System.Collections;
using System.Text;

namespace iAnywhere.QAnywhere.Client
{
	/// <summary>
	/// A message: its header fields and its typed properties.
	/// </summary>
	public interface QAMessage
	{
		String MessageID { get; }
		DateTime Timestamp { get; }
		String InReplyToID { get; set; }
		String ReplyToAddress { get; set; }
		String Address { get; set; }
		/// <summary>
		/// MessageID, Timestamp, Redelivered and Expiration have only getters, so clients cannot
		/// set them through this interface.
		/// </summary>
		bool Redelivered { get; }
		DateTime Expiration { get; }
		int Priority { get; set; }

		void ClearBody();
		void ClearProperties();
		bool PropertyExists(String propName);
		IEnumerator GetPropertyNames();
		PropertyType GetPropertyType(String propName);

		object GetProperty(String propName);
		bool GetBooleanProperty(String propName);
		sbyte GetSbyteProperty(String propName);
		/// <summary>
		/// Messages have both sbyte and byte accessors, while the store properties in QAManagerBase
		/// have only sbyte.
		/// </summary>
		byte GetByteProperty(String propName);
		short GetShortProperty(String propName);
		int GetIntProperty(String propName);
		long GetLongProperty(String propName);
		float GetFloatProperty(String propName);
		double GetDoubleProperty(String propName);
		String GetStringProperty(String propName);

		void SetProperty(String propName, object val);
		void SetBooleanProperty(String propName, bool val);
		void SetSbyteProperty(String propName, sbyte val);
		void SetByteProperty(String propName, byte val);
		void SetShortProperty(String propName, short val);
		void SetIntProperty(String propName, int val);
		void SetLongProperty(String propName, long val);
		void SetFloatProperty(String propName, float val);
		void SetDoubleProperty(String propName, double val);
		void SetStringProperty(String propName, String val);
	}

	/// <summary>
	/// A message whose body is text.
	/// </summary>
	public interface QATextMessage : QAMessage
	{
		String Text { get; set; }
		long TextLength { get; }
		void WriteText(String val);
		int ReadText(StringBuilder buf);
		void Reset();
	}

	/// <summary>
	/// A message whose body is a stream of typed values and bytes.
	/// </summary>
	public interface QABinaryMessage : QAMessage
	{
		/// <summary>
		/// Each Read call takes the next value from the body in the order it was written, so values
		/// must be read back in the same types and order.
		/// </summary>
		long BodyLength { get; }
		bool ReadBoolean();
		sbyte ReadSbyte();
		char ReadChar();
		short ReadShort();
		int ReadInt();
		long ReadLong();
		float ReadFloat();
		double ReadDouble();
		String ReadString();
		int ReadBinary(byte[] dest, int length);
		void WriteBoolean(bool val);
		void WriteSbyte(sbyte val);
		void WriteChar(char val);
		void WriteShort(short val);
		void WriteInt(int val);
		void WriteLong(long val);
		void WriteFloat(float val);
		void WriteDouble(double val);
		void WriteString(String val);
		/// <summary>
		/// Writes len bytes of val starting at offset.
		/// </summary>
		void WriteBinary(byte[] val, int offset, int len);
		void Reset();
	}

	/// <summary>
	/// Names of the properties the store sets on a message.
	/// </summary>
	public class MessageProperties
	{
		/// <summary>
		/// Gives code a constant to use in place of the literal name when reading this property
		/// from a message.
		/// </summary>
		public const String STATUS_TIME = "ias_StatusTime";
	}
}
