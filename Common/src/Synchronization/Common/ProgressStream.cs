/*
 * Wraps another stream and counts the bytes that pass through it, so a caller can follow a
 * transfer's progress. Reads and writes go straight to the wrapped stream, and each one adds to
 * its own counter. Length, Position, Seek and SetLength throw.
 */
using System;
using System.IO;

namespace Common.Synchronization.Common
{
    public class ProgressStream : Stream
    {
        private readonly Stream _baseStream;
        public long BytesRead { get; set; }
        public long BytesWritten { get; set; }
        public ProgressStream(Stream baseStream)
        {
            _baseStream = baseStream;
        }

        public override bool CanRead
        {
            get { return _baseStream.CanRead; }
        }

        public override bool CanSeek
        {
            // Reporting false tells callers not to use Seek or Position, both of which throw here.
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return _baseStream.CanWrite; }
        }

        public override void Flush()
        {
            _baseStream.Flush();
        }

        public override long Length
        {
            get { throw new NotImplementedException(); }
        }

        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = _baseStream.Read(buffer, offset, count);
            // Adds what the base stream returned, which may be less than count (0 at end of
            // stream).
            BytesRead += bytesRead;
            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _baseStream.Write(buffer, offset, count);
            // Adds the requested count because Write returns nothing; if the base write throws,
            // this line is never reached.
            BytesWritten += count;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

    }
}
