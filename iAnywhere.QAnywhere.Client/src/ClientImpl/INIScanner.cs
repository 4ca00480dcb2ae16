/*
 * Reads INI-style text line by line and reports each section header and key/value entry to a
 * listener as soon as it is found. Lines are trimmed, blank lines and lines starting with # or ;
 * are skipped, and a trailing backslash joins a line to the next through buf before the joined
 * text is interpreted.
 */
using System;
using System.IO;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{
    internal class INIScanner
    {
        private StreamReader rdr;
        private INIScannerListener listener;

        public INIScanner()
        {

        }

        public INIScanner(StreamReader rdr)
        {
            this.rdr = rdr;
        }

        public void SetINIScannerListener(INIScannerListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Uses the reader given to the StreamReader constructor; after the empty constructor, call
        /// Parse(reader) instead.
        /// </summary>
        public void Parse()
        {
            Parse(rdr);
        }

        public void Parse(StreamReader reader) //throws INIScannerException 
        {
            String line;
            String section = null;
            String key = null;
            String val;
            // used when a value spans multiple lines
            StringBuilder buf = new StringBuilder();
            // True while a backslash-ended line waits for its next line; comment checks are
            // skipped then, so a continued line starting with # is kept as text.
            bool continuation = false;

            while (true)
            {
                line = null;
                try
                {
                    line = reader.ReadLine();
                }
                catch (System.IO.IOException e)
                {
                    // Read failures surface as INIScannerException carrying only the original
                    // message.
                    throw new INIScannerException(e.Message);
                }

                if (line == null)
                    break;
                line = line.Trim();

                // line is empty
                if (line.Length == 0)
                {
                    // A blank line ends a pending continuation, and the text already gathered in
                    // buf is reported as its own entry.
                    if (!continuation)
                        continue;
                }

                // if processing a continued value
                if (continuation)
                {
                    // check for more continuations
                    if (line.Length > 0 && line[line.Length - 1] == '\\')
                    {
                        buf.Append(line.Substring(0, line.Length - 1));
                        continue;
                    }
                    continuation = false;
                    buf.Append(line);
                }
                else  // new line or new property
                {
                    // skip comments
                    if (line[0] == '#' || line[0] == ';')
                        continue;

                    // The line cannot be empty here, since blank lines outside a continuation were
                    // skipped above. Example: lines k=ab\ and cd are joined into k=abcd.
                    if (line[line.Length - 1] == '\\')
                    {
                        buf.Append(line.Substring(0, line.Length - 1));
                        continuation = true;
                        continue;
                    }
                    else
                    {
                        buf.Append(line);
                    }
                }

                // end of the line
                line = buf.ToString();
                // Clearing buf keeps one entry's text from leaking into the next.
                buf.Remove(0, buf.Length);

                // line was blank
                if (line.Length == 0)
                    continue;

                // search for key = value properties
                if (line[0] == '[')
                {
                    // section
                    int end = line.IndexOf("]");
                    if (end == -1)
                        throw new INIScannerException("Unterminated section");

                    // Text between [ and the first ] is trimmed to the section name; anything
                    // after ] is ignored.
                    section = line.Substring(1, end - 1).Trim();
                    if (listener != null)
                        listener.NewSection(section);
                }
                else
                {
                    // key = value
                    int eqIdx = line.IndexOf("=");
                    // A line with no equals sign is reported with an empty key and the whole line
                    // as its value.
                    if (eqIdx == -1)
                    {
                        key = "";
                        val = line;
                    }
                    else
                    {
                        // Split at the first equals sign without trimming, so a = b gives key "a "
                        // and value " b", and a=b=c gives value b=c.
                        key = line.Substring(0, eqIdx);
                        val = line.Substring(eqIdx + 1);
                    }
                    if (listener != null)
                        listener.KeyValue(key, val);
                }
            }
        }

    }
}
