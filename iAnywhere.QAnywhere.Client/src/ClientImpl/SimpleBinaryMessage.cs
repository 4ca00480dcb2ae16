/*
 * Holds a binary message body in one MemoryStream that a BinaryWriter and a BinaryReader share, so
 * both work from one stream position. The WriteX methods append little-endian values and
 * length-prefixed UTF-8 strings. Reset flushes, rewinds to the start and records the body size,
 * after which the ReadX methods decode values in the order they were written. End-of-stream
 * failures in reads become an EOF error through mgrBase.ThrowError. The typed reads need the
 * content held in memory, while ReadBinary can also pull bytes through ReadContent when it is not.
 */
using System;
using System.IO;
using System.Text;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
    internal class SimpleBinaryMessage : SimpleMessage, QABinaryMessage
    {

        /// <summary>
        /// The reader and writer both wrap contentBytes, and ClearBody replaces all three together.
        /// </summary>
        private BinaryReader reader;
        private BinaryWriter writer;
        private MemoryStream contentBytes;

        internal SimpleBinaryMessage(string agentId, RepositoryManagerBase mgrBase) : base(agentId, mgrBase)
        {
            // Builds the stream, reader and writer before any read or write can run.
            ClearBody();
        }

        public override void ClearBody()
    	{
			base.ClearBody();
            // Closing the old reader and writer also closes the MemoryStream they wrap. On the
            // first call, from the constructor, both are null.
            if (reader != null)
            {
                reader.Close();
            }
            if (writer != null)
            {
                writer.Close();
            }
            contentBytes = new MemoryStream();
            writer = new BinaryWriter(contentBytes);
            reader = new BinaryReader(contentBytes);
    	}
	
        /*
            binary reads through all the "ReadX" methods where X is a primitive data type. These methods read
            in the correct number of bytes from the message body and return the value.

            Reading past the end of the data reports a "no more data" error.
        */

        public bool ReadBoolean()
        {
            // CheckInMemory reports an error for bodies not held in memory, since the typed reads
            // go only through the local reader.
            CheckIsReadable();
            CheckInMemory();

            try
            {
               // Reads one byte, and any nonzero value is true.
               return reader.ReadBoolean();
            }
            catch (EndOfStreamException e)
            {
                // The value after ThrowError is returned only if ThrowError returns normally, and
                // the same holds in each read below.
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return false;
            }
        }

        public sbyte ReadSbyte()
        {
            CheckIsReadable();
            CheckInMemory();

            try
            {
                // ReadByte yields 0 to 255, and the cast reinterprets the bits, so a stored byte
                // 200 comes back as -56, which matches WriteSbyte(-56).
                return (sbyte)reader.ReadByte();
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return -1;
            }
        }

        public char ReadChar()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                // The reader uses its default UTF-8 encoding, so one char takes one to three
                // bytes, as WriteChar wrote it.
                return reader.ReadChar();
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return '0';
            }
        }

        public short ReadShort()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                // Reads two little-endian bytes, so 0x34 then 0x12 read as 0x1234, which is 4660.
                return reader.ReadInt16();
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return -1;
            }
        }

        public int ReadInt()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                return reader.ReadInt32();
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return -1;
            }
        }

        public long ReadLong()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                return reader.ReadInt64();
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return -1;
            }
        }

        public float ReadFloat()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                return reader.ReadSingle();
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return -1;
            }
        }

        public double ReadDouble()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                return reader.ReadDouble();

            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA),
                    ErrorCodes.EOF);
                return -1;
            }
        }

        public string ReadString()
        {
            CheckIsReadable();
            CheckInMemory();
            try
            {
                // A two-byte byte count comes first, so one string holds at most 65535 UTF-8
                // bytes. If the stream ends early, ReadBytes returns fewer bytes instead of
                // throwing, so only a missing length prefix reaches the catch.
                UInt16 len = reader.ReadUInt16();
                byte[] bytes = reader.ReadBytes(len);
                return bytes == null ? null : Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch (EndOfStreamException e)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NO_MORE_DATA), 
                    ErrorCodes.EOF);
                return null;
            }
        }

        /// <summary>
        /// The only read without CheckInMemory. In-memory bodies are copied from the local stream
        /// and others are fetched through ReadContent. Returns the count copied, 0 for an empty
        /// request, or -1 when no bytes remain.
        /// </summary>
        public int ReadBinary(byte[] dest, int offset, int len)
        {
            CheckIsReadable();

            if (dest == null)
                throw new ArgumentNullException(); 
            // For a 10-byte dest with offset 4, len may be at most 6, and len 7 throws.
            if (len < 0 || offset < 0 || len + offset > dest.Length) 
            {
                throw new ArgumentOutOfRangeException(); 
            }
            // An empty request returns 0 rather than -1, so it is not taken as end of data.
            if (dest.Length == 0 || len == 0) 
                return 0; 

            if (InternalInMemory)
            {
                // ReadBytes returns up to len bytes. With 5 bytes left and len 8 it copies 5 and
                // returns 5, and the next call gets an empty array and returns -1.
                byte[] readContents = reader.ReadBytes(len);
                for (int i = 0; i < readContents.Length; i++)
                    dest[i + offset] = readContents[i];
                return readContents.Length > 0 ? (readContents.Length) : (-1); 
            }
            if (props["ias_Status"] != null && (int)props["ias_Status"] > 20)
            {
                // An error occurred while reading bytes from the server, possibly due to a DB error.
                // (Server sends "end of data" notification along with error)
                return -1;
            }

            // ReadContent fills at most len bytes of a scratch buffer, which are then copied into
            // dest starting at offset.
            byte[] buf = new byte[len];
            int read = (int)ReadContent(buf);
            if (read <= 0) 
                return -1;
            for (int i = 0; i < read; i++)
            {
                dest[i + offset] = buf[i];
            }
            return read;
        }

        public int ReadBinary(byte[] bytes)
        {
            return ReadBinary(bytes, bytes.Length); 
        }

        public int ReadBinary(byte[] bytes, int length)
        {
            return ReadBinary(bytes, 0, length); 
        }

        /*
            binary writes through all the "WriteX" methods where X is a primitive data type. These methods write
            the proper number of bytes to the message body. Data saves with these methods MUST be read using the corresponding
            "ReadX" method.
        */

        public void WriteBoolean(bool val)
        {
            CheckIsWriteable();
            // BinaryWriter writes bool and sbyte as one byte, short as two, int and float as four,
            // and long and double as eight, all little-endian.
            writer.Write(val);
        }

        public void WriteSbyte(sbyte val)
        {
            CheckIsWriteable();
            writer.Write(val);
        }

        public void WriteChar(char val)
        {
            CheckIsWriteable();
            writer.Write(val); 
        }

        public void WriteShort(short val)
        {
            CheckIsWriteable();
            writer.Write(val); 
        }

        public void WriteInt(int val)
        {
            CheckIsWriteable();
            writer.Write(val);
        }

        public void WriteLong(long val)
        {
            CheckIsWriteable();
            writer.Write(val);
        }

        public void WriteFloat(float val)
        {
            CheckIsWriteable();
            writer.Write(val); 
        }

        public void WriteDouble(double val)
        {
            CheckIsWriteable();
            writer.Write(val); 
        }

        public void WriteString(string val)
        {
            CheckIsWriteable();
            // A null string writes only a zero length prefix, so a matching ReadString stays
            // aligned with the values that follow.
            if (val == null) 
            {
                writer.Write((UInt16)0);
                return; 
            }
            // The prefix counts UTF-8 bytes, not chars, so "hé" is 2 chars but 3 bytes and 5 bytes
            // are written in all.
            byte[] bytes = Encoding.UTF8.GetBytes(val);
            writer.Write((UInt16)bytes.Length);
            writer.Write(bytes);
        }

        public void WriteBinary(byte[] val, int offset, int len)
        {
            CheckIsWriteable();

            if (val == null) 
                throw new ArgumentNullException(); 
            if (len < 0 || offset < 0 || len + offset > val.Length) 
            {
                throw new ArgumentOutOfRangeException(); 
            }
            if (len == 0) 
                return; 
            // Raw bytes carry no length prefix, so the reader must know how many to read or call
            // ReadBinary until it returns -1.
            writer.Write(val, offset, len); 
        }

        public void WriteBinary(byte[] val)
        {
            WriteBinary(val, 0, val.Length); 
        }

        public void WriteBinary(byte[] val, int len)
        {
            WriteBinary(val, 0, len); 
        }

		/*
		   Resets the mode of the message (to allow it to be read).   
		*/
		public override void Reset()
		{
            // Flush comes before the size is taken so buffered bytes count, and after WriteInt and
            // WriteShort the size is 6. Seeking to 0 makes the next read start at the first value
            // written.
            writer.Flush();
            contentBytes.Seek(0, SeekOrigin.Begin);
            InternalContentSize = contentBytes.Length; 
			base.Reset();
		}
        /// <summary>
        /// In reading mode this is the size recorded at Reset, and otherwise it is the live stream
        /// length.
        /// </summary>
        public long BodyLength {
            get {
                if(ContentMode == ContentModeType.READING)
					return this.InternalContentSize;
                else
                    return contentBytes.Length;

            }
        }

        /// <summary>
        /// ToArray copies the whole stream whatever its position. In writing mode it first flushes
        /// so that pending bytes are included.
        /// </summary>
        internal byte[] ContentBytes {
            get {
                if (ContentMode == ContentModeType.WRITING) {
                    writer.Flush();
                }
                return contentBytes.ToArray();
            }
        }

        /// <summary>
        /// Reports the large-message error through ThrowError when the content is not in memory.
        /// The typed reads call this check, but ReadBinary does not.
        /// </summary>
        private void CheckInMemory()
        {
            if (!InternalInMemory)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.BINARY_NOT_SUPPORTED_FOR_LARGE), 
                    ErrorCodes.EOF);
            }
        }
    }
}
