using System;
using System.IO;
using System.Text;

namespace EvlaLia.Streams.Writers
{
    /// <summary>
    /// Writes the program's binary format straight to a target stream: little-endian integers,
    /// DateTime as its ToBinary value, and strings and blobs after a packed length. Reader reads it
    /// back. Disposing the writer disposes the target.
    /// </summary>
    public class Writer : Stream
    {
        private readonly Stream Target;
        private readonly byte[] Scratch = new byte[8];

        public Writer(Stream target)
        {
            Target = target ?? throw new ArgumentNullException(nameof(target));
        }

        public override bool CanRead => false;
        public override bool CanSeek => Target.CanSeek;
        public override bool CanWrite => true;
        public override long Length => Target.Length;

        public override long Position
        {
            get { return Target.Position; }
            set { Target.Position = value; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return Target.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            Target.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Target.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value)
        {
            Target.WriteByte(value);
        }

        public void WriteBytes(byte[] bytes)
        {
            Target.Write(bytes, 0, bytes.Length);
        }

        public void Write(int value)
        {
            Scratch[0] = (byte)value;
            Scratch[1] = (byte)(value >> 8);
            Scratch[2] = (byte)(value >> 16);
            Scratch[3] = (byte)(value >> 24);
            Target.Write(Scratch, 0, 4);
        }

        public void Write(long value)
        {
            for (var i = 0; i < 8; i++) Scratch[i] = (byte)(value >> (8 * i));
            Target.Write(Scratch, 0, 8);
        }

        public void Write(bool value)
        {
            Target.WriteByte(value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// ToBinary keeps the Kind, so local and UTC times read back unchanged.
        /// </summary>
        public void Write(DateTime value)
        {
            Write(value.ToBinary());
        }

        /// <summary>
        /// Seven bits a byte, lowest first, with the high bit set on every byte but the last: 0-127
        /// take one byte and a negative value takes five.
        /// </summary>
        public void WritePackedInt32(int value)
        {
            var v = (uint)value;
            while (v >= 0x80)
            {
                Target.WriteByte((byte)(v | 0x80));
                v >>= 7;
            }
            Target.WriteByte((byte)v);
        }

        /// <summary>
        /// The packed length is one more than the byte count, so null (0) stays distinct from an
        /// empty array (1).
        /// </summary>
        public void WriteBlob(byte[] bytes)
        {
            if (bytes == null)
            {
                WritePackedInt32(0);
                return;
            }
            WritePackedInt32(bytes.Length + 1);
            WriteBytes(bytes);
        }

        /// <summary>
        /// UTF-8, stored as a blob, so null reads back as null.
        /// </summary>
        public void Write(string value)
        {
            WriteBlob(value == null ? null : Encoding.UTF8.GetBytes(value));
        }

        public override void Flush()
        {
            Target.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Target.Dispose();
            base.Dispose(disposing);
        }
    }
}
