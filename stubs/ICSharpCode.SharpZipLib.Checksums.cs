// Stand-in for the ICSharpCode.SharpZipLib.Checksums.Crc32 of old SharpZipLib releases (not served);
// hands on to the served package's ICSharpCode.SharpZipLib.Checksum.Crc32.
using System;

namespace ICSharpCode.SharpZipLib.Checksums
{
    public sealed class Crc32
    {
        private readonly ICSharpCode.SharpZipLib.Checksum.Crc32 _crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

        public long Value
        {
            get { return _crc.Value; }
        }

        public void Reset()
        {
            _crc.Reset();
        }

        public void Update(byte[] buffer, int offset, int count)
        {
            _crc.Update(new ArraySegment<byte>(buffer, offset, count));
        }
    }
}
