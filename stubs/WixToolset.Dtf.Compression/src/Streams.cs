// Stand-in for WixToolset.Dtf.Compression (not served by the package registry): stream views over a source stream.
using System;
using System.IO;

namespace WixToolset.Dtf.Compression
{
    /// <summary>A view of a seekable stream with its own position, so reading it leaves the source's position alone.</summary>
    public class DuplicateStream : Stream
    {
        /// <summary>
        /// The library's DuplicateStream exposes this source through a public Source property,
        /// which its static OriginalStream uses, and this stub has neither.
        /// </summary>
        private readonly Stream _source;
        private long _position;

        public DuplicateStream(Stream source)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
        }

        public override bool CanRead => _source.CanRead;
        public override bool CanSeek => _source.CanSeek;
        public override bool CanWrite => _source.CanWrite;
        public override long Length => _source.Length;

        public override long Position
        {
            get => _position;
            set => _position = value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            long saved = _source.Position;
            _source.Position = _position;
            int read = _source.Read(buffer, offset, count);
            _position = _source.Position;
            _source.Position = saved;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            long saved = _source.Position;
            _source.Position = _position;
            _source.Write(buffer, offset, count);
            _position = _source.Position;
            _source.Position = saved;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Current: _position += offset; break;
                case SeekOrigin.End: _position = Length + offset; break;
                default: _position = offset; break;
            }
            return _position;
        }

        public override void SetLength(long value) => _source.SetLength(value);
        public override void Flush() => _source.Flush();
    }

    /// <summary>A view of a stream that starts at a fixed offset of the source.</summary>
    public class OffsetStream : Stream
    {
        private readonly Stream _source;
        /// <summary>
        /// The library's OffsetStream exposes the source and this offset as public Source and
        /// Offset properties, and here both stay private.
        /// </summary>
        private readonly long _offset;

        public OffsetStream(Stream source, long offset)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _offset = offset;
            _source.Seek(offset, SeekOrigin.Begin);
        }

        public override bool CanRead => _source.CanRead;
        public override bool CanSeek => _source.CanSeek;
        public override bool CanWrite => _source.CanWrite;
        public override long Length => _source.Length - _offset;

        public override long Position
        {
            get => _source.Position - _offset;
            set => _source.Position = value + _offset;
        }

        public override int Read(byte[] buffer, int offset, int count) => _source.Read(buffer, offset, count);
        public override void Write(byte[] buffer, int offset, int count) => _source.Write(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin)
        {
            return (origin == SeekOrigin.Begin ? _source.Seek(offset + _offset, SeekOrigin.Begin) : _source.Seek(offset, origin)) - _offset;
        }

        public override void SetLength(long value) => _source.SetLength(value + _offset);
        public override void Flush() => _source.Flush();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
