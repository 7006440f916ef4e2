// Stand-in for the host IDE SDK: binary data held in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common
{
    public class BinaryStream
    {
        private readonly byte[] m_data;

        public BinaryStream(byte[] data)
        {
            m_data = data ?? new byte[0];
        }

        public long Length => m_data.LongLength;

        public byte[] ToArray() => (byte[])m_data.Clone();

        public byte[] GetBytes() => ToArray();

        public System.IO.Stream GetStream() => new System.IO.MemoryStream(m_data, false);
    }
}
