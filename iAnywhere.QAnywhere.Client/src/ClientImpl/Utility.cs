/*
 * Converts addresses to and from a canonical form with a one-character prefix, and serializes
 * message properties to a compact byte format and back. FlattenProperties writes each property of
 * a SimpleMessage, then each entry of an extra table. Each record holds a two-byte big-endian name
 * length, the UTF-8 name, a one-character type tag and the value. UnflattenProperties reads those
 * records into a Hashtable until the data runs out. Multi-byte numbers pass through ChangeEndian
 * on both sides, so they travel in big-endian order even though BinaryWriter and BinaryReader are
 * little-endian.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;


namespace iAnywhere.QAnywhere.ClientImpl {
	internal class Utility {
		/// <summary>
		/// FromCanonicalAddress removes the prefix again, so From(To(x)) gives x back for any
		/// non-null x, and null maps to null both ways.
		/// </summary>
		public static String ToCanonicalAddress(String addr)
		{
			return addr == null ? null : "Q" + addr;
		}

		/// <summary>
		/// Removes exactly one leading character without checking what it is; an empty string
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public static String FromCanonicalAddress(String addr)
		{
			return addr == null ? null : addr.Substring(1);
		}

		/// <summary>
		/// Message properties are written first and extraProps entries after them. If both hold the
		/// same name, UnflattenProperties keeps the extra value, because later records overwrite
		/// earlier ones. Hashtable key order is unspecified, so the byte order of the extras is not
		/// fixed.
		/// </summary>
		public static byte[] FlattenProperties(SimpleMessage msg, System.Collections.Hashtable extraProps) {
			IEnumerator e = msg.GetPropertyNames();
            Object obj;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            while (e.MoveNext()) {
                String pname = (String) e.Current;
                obj = msg.GetProperty(pname);
                FlattenProperty(pname, obj, writer);
            }
			foreach (String pname in extraProps.Keys) {
				obj = extraProps[pname];
				FlattenProperty(pname, obj, writer);
			}

            // Flushes so that everything the writer has buffered is in the stream before ToArray
            // copies it out.
            writer.Flush();
            return stream.ToArray();
		}

        /// <summary>
        /// Writes one record; e.g. name ab with Int32 value 1 gives 00 02 61 62, the tag I, then 00
        /// 00 00 01. A value type with no case here, such as byte, decimal or a byte array, raises
        /// IOException after the name has already been written.
        /// </summary>
        public static void FlattenProperty(String pname, Object obj, BinaryWriter writer) {
            byte[] pbytes = pname == null ? null : Encoding.UTF8.GetBytes(pname);
            ushort length = (ushort) pbytes.Length;
            // The two-byte length goes high byte first; e.g. a 300-byte name gives 01 2C.
            writer.Write((byte) (length >> 8));
            writer.Write((byte) (length & 0xff));
            writer.Write(pbytes);

            if (obj == null) {
                // A null value is just the tag N, with no payload.
                writer.Write((byte) 'N');
            } else {
                byte[] bytes;
                switch (Type.GetTypeCode(obj.GetType())) {
                    case TypeCode.Boolean:
                        writer.Write((byte) 'Z');
                        writer.Write((bool) obj);
                        break;
                    case TypeCode.Char:
                        writer.Write((byte) 'C');
                        // Char goes through BinaryWriter's default UTF-8 encoding and is not
                        // reordered, as is Boolean.
                        writer.Write((char) obj);
                        break;
                    case TypeCode.Double:
                        writer.Write((byte) 'D');
                        // Reversing the bytes and reinterpreting them means BinaryWriter's
                        // little-endian output carries the original value in big-endian order.
                        bytes = BitConverter.GetBytes((double) obj);
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToDouble(ChangeEndian(bytes), 0);
                        writer.Write((double) obj);
                        break;
                    case TypeCode.Int16:
                        writer.Write((byte) 'S');
                        bytes = BitConverter.GetBytes((short) obj);
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToInt16(ChangeEndian(bytes), 0);
                        writer.Write((short) obj);
                        break;
                    case TypeCode.Int32:
                        writer.Write((byte) 'I');
                        bytes = BitConverter.GetBytes((int) obj);
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToInt32(ChangeEndian(bytes), 0);
                        writer.Write((int) obj);
                        break;
                    case TypeCode.Int64:
                        writer.Write((byte) 'J');
                        bytes = BitConverter.GetBytes((long) obj);
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToInt64(ChangeEndian(bytes), 0);
                        writer.Write((long) obj);
                        break;
                    case TypeCode.SByte:
                        writer.Write((byte) 'B');
                        writer.Write((sbyte) obj);
                        break;
                    case TypeCode.Single:
                        writer.Write((byte) 'F');
                        bytes = BitConverter.GetBytes((float) obj);
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToSingle(ChangeEndian(bytes), 0);
                        writer.Write((float) obj);
                        break;
                    case TypeCode.String:
                        // Strings reuse the name format: a two-byte big-endian byte count, then
                        // the UTF-8 bytes.
                        writer.Write((byte) 'T');
                        String str = (String)obj;
                        byte[] sbytes = str == null ? null : Encoding.UTF8.GetBytes(str);
                        ushort slength = (ushort) sbytes.Length;
                        writer.Write((byte) (slength >> 8));
                        writer.Write((byte) (slength & 0xff));
                        writer.Write(sbytes);
                        break;
                    default:
                        throw new IOException();
                    
                }
            }

        }

        /// <summary>
        /// Null input yields an empty table, and each record overwrites any earlier value under the
        /// same name.
        /// </summary>
        public static Hashtable UnflattenProperties(byte[] flattenedProps) {
            Hashtable hash = new Hashtable();
		
            if (flattenedProps == null)
                return hash;

            MemoryStream stream = new MemoryStream(flattenedProps);
            BinaryReader reader = new BinaryReader(stream);
		
            while (true) {
                ushort length;
                // End of data is recognised only while reading a length prefix. Running out later
                // in a record, e.g. at the type tag, lets EndOfStreamException escape to the
                // caller.
                try {
                    length = reader.ReadByte();
                    length = (ushort) ((length << 8) | reader.ReadByte());
                } catch (EndOfStreamException) {
                    break;
                }
                byte[] pbytes = reader.ReadBytes(length);
                String pname = pbytes == null ? null : Encoding.UTF8.GetString(pbytes, 0, pbytes.Length);

                int typeCode = reader.ReadByte();
                Object obj;
                byte[] bytes;
                int slength;
                switch ((char) typeCode) {
                    // The byte-array length is an Int32 read little-endian with no reordering, and
                    // a negative length raises IOException.
                    case '[':
                        int blength = reader.ReadInt32();
                        if (blength < 0)
                            throw new IOException();
                        obj = reader.ReadBytes(blength);
                        break;
                    case 'Z':
                        obj = reader.ReadBoolean();
                        break;
                    case 'B':
                        obj = reader.ReadSByte();
                        break;
                    case 'C':
                        // ReadChar decodes with BinaryReader's default UTF-8, matching the
                        // writer's Write(char).
                        obj = reader.ReadChar();
                        break;
                    case 'D':
                        // Reading little-endian and then reversing undoes the writer's reversal,
                        // recovering the value from its big-endian bytes.
                        bytes = BitConverter.GetBytes((double) reader.ReadDouble());
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToDouble(ChangeEndian(bytes), 0);
                        break;
                    case 'F':
                        bytes = BitConverter.GetBytes((float) reader.ReadSingle());
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToSingle(ChangeEndian(bytes), 0);
                        break;
                    case 'S':
                        bytes = BitConverter.GetBytes(reader.ReadInt16());
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToInt16(ChangeEndian(bytes), 0);
                        break;
                    case 'I':
                        bytes = BitConverter.GetBytes(reader.ReadInt32());
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToInt32(ChangeEndian(bytes), 0);
                        break;
                    case 'J':
                        bytes = BitConverter.GetBytes(reader.ReadInt64());
                        // Fix for platforms that differ in endianness
                        obj = BitConverter.ToInt64(ChangeEndian(bytes), 0);
                        break;
                    case 'T':
                        slength = reader.ReadByte();
                        slength = (slength << 8) | reader.ReadByte();
                        byte[] sbytes = reader.ReadBytes(slength);
                        obj = sbytes == null ? null : Encoding.UTF8.GetString(sbytes, 0, sbytes.Length);
                        break;
                    case 'N':
                        obj = null;
                        break;
                    // An unknown tag raises IOException, so the call fails and returns no partial
                    // table.
                    default:
                        throw new IOException();
                }
                hash[pname] = obj;
            }
            return hash;
        }

        /// <summary>
        /// Returns a reversed copy and leaves the input untouched; e.g. {1,2,3,4} gives {4,3,2,1}.
        /// </summary>
        private static byte[] ChangeEndian(byte[] oldBytes) 
        {
            int length = oldBytes.Length;
            byte[] newBytes = new byte[length];

            for (int i = 0; i < length; i++) 
            {
                newBytes[length-i-1] = oldBytes[i];
            }
            return newBytes;
        }
    }
}
