using System;
using System.Text;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Text message body kept either as a growing StringBuilder while writing or as a fixed string
    /// after Reset; only one of the two is set at a time once Reset has run.
    /// </summary>
    internal class SimpleTextMessage : SimpleMessage, QATextMessage
    {
        private StringBuilder writeOnlyText;
        private string readOnlyText;
        private System.Text.Decoder decoder;
        private System.Text.Encoder encoder;
	
        internal SimpleTextMessage(string agentId, RepositoryManagerBase mgrBase) : base(agentId, mgrBase)
        {
            // Called here so a new message starts with no body and no leftover UTF-8 decoder or
            // encoder state.
            ClearBody();
        }
	
        /*
            clears the body of the message, reinitializing any variables used to store the message content
        */
        public override void ClearBody()
		{
			base.ClearBody();
            // Dropping the decoder as well matters: a decoder can hold partial bytes of a
            // multi-byte character from the last read.
            this.readOnlyText = null;
            this.writeOnlyText = null;
            this.decoder = null;
            this.encoder = null;
		}

        /**
        *	Getter/Setter methods.
        */
        public string Text
        {
            get
            {
                // A large message that is not held in memory has no text here; it must be read in
                // chunks through ReadText.
                if(!InternalInMemory)
                    return null; 

                if (readOnlyText != null) 
                    return readOnlyText; 

                if (writeOnlyText != null) 
                    return writeOnlyText.ToString(); 

                return null; 
            }
            set 
            {
                CheckIsWriteable(); 
                // A null value clears the body instead of storing an empty builder, so TextLength
                // reports -1 rather than 0.
                this.writeOnlyText = (value == null) ? (null) : (new StringBuilder(value)); 
            }
        }

        /*
        appends the text to the message body
        
        val - the text to be appended
        */
        public void WriteText(string val)
        {
            CheckIsWriteable();
            // Null appends nothing and leaves the body unchanged, so a body that was never written
            // stays null.
            if (val == null) 
                return;
            if (writeOnlyText == null) 
            {
                writeOnlyText = new StringBuilder(val); 
                return; 
            }
            writeOnlyText.Append(val); 
        }

    
		/*
		   Reads data from the message body

		   buf - the buffer to be populated with the text

		   Returns the the number of chars read or -1 if there is no more readable text.
		*/
        public int ReadText(StringBuilder buf)
        {
            CheckIsReadable();

            if (decoder == null)
                decoder = Encoding.UTF8.GetDecoder();
            if (encoder == null)
                encoder = Encoding.UTF8.GetEncoder();


			// An empty or zero-capacity buffer reads nothing and returns 0, not -1; the caller
			// cannot tell this from an empty body.
			if(buf == null || buf.Capacity == 0)
				return 0;

            int amt = 0;
            if (InternalInMemory)
            {
                // A zero-length body has nothing to read and returns -1.
                if(TextLength == 0)
                    return -1;

                if (readOnlyText == null)
                    return -1;

                // readIndex counts UTF-8 bytes, not chars, so the whole text is encoded to find
                // the byte position to resume from.
                char[] chars = readOnlyText.ToCharArray();
                byte[] bytes = new byte[encoder.GetByteCount(chars, 0, chars.Length, true)];
                // Returning -1 here is the end-of-text signal once every encoded byte has been
                // handed out.
                if (readIndex >= bytes.Length)
                    return -1;

                encoder.GetBytes(chars, 0, chars.Length, bytes, 0, true);
                char[] readChars = new char[decoder.GetCharCount(bytes, 0, bytes.Length)];
                
                int c = decoder.GetChars(bytes, (int)readIndex, (int)(bytes.Length - readIndex), readChars, 0);
                // Buffer capacity caps how many chars one call returns; the rest stays for the
                // next call.
                if (buf.Capacity < c)
                {
                    amt = buf.Capacity;
                }
                else
                {
                    amt = c;
                }
                buf.Append(readChars, 0, amt);
                // Advance by the byte length of the chars actually appended; for example 3 chars
                // of "aé€" add 1 + 2 + 3 = 6 bytes.
                readIndex += (long)encoder.GetByteCount(readChars, 0, amt, true);
            }
            else
            {
                // The caller's buffer capacity sets how many chars this call tries to collect from
                // the stored chunks.
                int reqLen = buf.Capacity;
                //tmp string builder for holding the message body that will eventually be returned
                StringBuilder stBuilder = new StringBuilder();
                //tmp buffer for holding the current max chunk of data we want to read
                byte[] buffer = null;
                //this is the max size of an "InMemory" message which should really be called MaxChunkSize as it is the
                //maximum amount of a non persisted large message to hold in memory during a read operation
                long maxSize = 1048576;
                //if the user desires something else, change that
                if (mgrBase.GetProperty("MAX_IN_MEMORY_MESSAGE_SIZE") != null)
                {
                    // An odd configured size is raised by one, so 5 becomes 6 and an even size
                    // such as 8 stays 8.
                    maxSize = Int64.Parse((string)mgrBase.GetProperty("MAX_IN_MEMORY_MESSAGE_SIZE")); 
                    //round to nearest even size because of our UTF-8 --> UCS2 conversion
                    maxSize = maxSize + (maxSize % 2);
                }
                // number of chars we have read so far
                amt = 0; 
                //current valid index of the body we are going to read from
                long oldReadIndex = readIndex;
                string temp;
                while (amt != reqLen)
                {
                    // A status above 20 means the transfer ended with an error, so the read stops
                    // and reports no more data.
                    if (props["ias_Status"] != null && (int)props["ias_Status"] > 20)
                    {
                        // An error occurred while reading bytes from the server, possibly due to a DB error.
                        // (Server sends "end of data" notification along with error)
                        return -1;
                    }

                    //allocate buffer, which is the minimum value between maxSize and 4 * the amt of characters we have left to read, as four bytes encode a character in UTF-8 w/ 4 byte chars
                    int readBytesSize = reqLen * 4 < maxSize ? reqLen * 4 : (int)maxSize;
                    buffer = new byte[readBytesSize]; 
                    int bytesRead = (int)ReadContent(buffer);
                    // Zero or negative from ReadContent ends the loop, and the chars gathered so
                    // far are still returned.
                    if (bytesRead <= 0)
                        break;
                    //find how many more chars we have to read to fill user buffer
                    int leftToRead = reqLen - amt; 
                    //read text into char array, then turn it into a string and append the right amt of chars into the str builder
                    char[] tempCharArray = new char[decoder.GetCharCount(buffer, 0, bytesRead)];
                    // The shared decoder carries a character split across two chunks over to the
                    // next call.
                    decoder.GetChars(buffer, 0, bytesRead, tempCharArray, 0);
                    temp = new string(tempCharArray);
                    // Only the chars still needed are kept; any surplus decoded chars are
                    // discarded.
                    temp = temp.Substring(0, (leftToRead > tempCharArray.Length) ? (tempCharArray.Length) : (leftToRead));
                    tempCharArray = temp.ToCharArray();
                    amt += tempCharArray.Length;
                    stBuilder.Append(tempCharArray);
                }
                readIndex = oldReadIndex + (long)encoder.GetByteCount(stBuilder.ToString().ToCharArray(), 0, stBuilder.Length, true);
                decoder.Reset();

                buf.Append(stBuilder.ToString());
            }
			return amt;
        }
    
		/*
		   Resets the mode of the message (to allow it to be read).   
		*/
		public override void Reset()
		{
            if (ContentMode == ContentModeType.WRITING)
            {
                // Switching from writing to reading freezes the built text, and its char length
                // becomes the content size.
                readOnlyText = writeOnlyText == null ? null : writeOnlyText.ToString();
                writeOnlyText = null;
                // No text at all is recorded as -1, not 0.
                InternalContentSize = readOnlyText == null ? -1 : readOnlyText.Length;
            }
            decoder = null;
			base.Reset();
		}
	    public long TextLength {
		    get {
			    if (ContentMode == ContentModeType.WRITING) {
				    // While writing, the length comes from the builder in chars; afterwards it is
				    // the size fixed at Reset.
				    return this.writeOnlyText == null ? -1 : this.writeOnlyText.Length;
			    }
			    return this.InternalContentSize; 
		    }
	    }
	}
}
