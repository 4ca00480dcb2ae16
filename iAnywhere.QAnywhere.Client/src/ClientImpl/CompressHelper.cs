using System;
using System.IO;
using System.IO.Compression;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Compresses a message body (deflate), and uncompresses one at once or as its compressed
    /// bytes come in: SetSource hands in the next piece, Uncompress writes what it yields.
    /// </summary>
    internal class CompressHelper
    {
        private byte[] source;
        private Feed feed;
        private DeflateStream inflater;
        private bool outputPending;

        public CompressHelper()
        {
        }

        public CompressHelper(byte[] source)
        {
            this.source = source;
        }

        /// <summary>
        /// Level 1 to 3 compresses fastest, 4 to 9 best.
        /// </summary>
        public byte[] CompressAll(int level)
        {
            MemoryStream result = new MemoryStream();
            using (DeflateStream deflater = new DeflateStream(result, level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal))
                deflater.Write(source, 0, source.Length);
            return result.ToArray();
        }

        public byte[] UncompressAll()
        {
            MemoryStream result = new MemoryStream();
            using (DeflateStream all = new DeflateStream(new MemoryStream(source), CompressionMode.Decompress))
                all.CopyTo(result);
            return result.ToArray();
        }

        public void SetSource(byte[] src)
        {
            if (feed == null) {
                feed = new Feed();
                inflater = new DeflateStream(feed, CompressionMode.Decompress);
            }
            feed.Set(src);
        }

        /// <summary>
        /// Fills dest from index idx on as far as the source given so far goes; returns the count.
        /// </summary>
        public int Uncompress(byte[] dest, int idx)
        {
            int total = 0, n;
            while (idx + total < dest.Length && (n = inflater.Read(dest, idx + total, dest.Length - idx - total)) > 0)
                total += n;
            outputPending = idx + total == dest.Length;
            return total;
        }

        /// <summary>
        /// Whether the source given so far may yield more: it isn't all read, or the last
        /// Uncompress filled its buffer.
        /// </summary>
        public bool HasMoreSource()
        {
            return outputPending || feed.Remaining > 0;
        }

        /// <summary>
        /// The compressed bytes given so far; reading past them yields nothing until more come.
        /// </summary>
        private class Feed : Stream
        {
            private byte[] data = new byte[0];
            private int pos;

            public void Set(byte[] src) { data = src; pos = 0; }
            public int Remaining { get { return data.Length - pos; } }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = Math.Min(count, Remaining);
                Array.Copy(data, pos, buffer, offset, n);
                pos += n;
                return n;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
