// Stands in for OutputBuffer of the Unity.IO.Compression port (System.IO.Compression for Unity): the byte buffer a deflate encoder writes into, with a bit accumulator.
namespace Unity.IO.Compression
{
    public class OutputBuffer
    {
        byte[] m_buffer;
        int m_pos;
        uint m_bitBuf;   // pending bits, first written in the lowest bit
        int m_bitCount;

        /// <summary>Writes from now on go to the start of output.</summary>
        public void UpdateBuffer(byte[] output)
        {
            m_buffer = output;
            m_pos = 0;
        }

        /// <summary>Bytes written to the buffer so far (pending bits not included until FlushBits).</summary>
        public int BytesWritten { get { return m_pos; } }

        public int FreeBytes { get { return m_buffer.Length - m_pos; } }

        /// <summary>The bytes the pending bits will take once flushed.</summary>
        public int BitsInBuffer { get { return (m_bitCount + 7) / 8; } }

        /// <summary>Appends the low n bits of bits (n at most 16), least significant first, as deflate packs them.</summary>
        public void WriteBits(int n, uint bits)
        {
            m_bitBuf |= (bits & ((1u << n) - 1)) << m_bitCount;
            m_bitCount += n;
            while (m_bitCount >= 8)
            {
                m_buffer[m_pos++] = (byte)m_bitBuf;
                m_bitBuf >>= 8;
                m_bitCount -= 8;
            }
        }

        /// <summary>Writes the pending bits, padding the last byte with zeros, so the output is byte aligned.</summary>
        public void FlushBits()
        {
            if (m_bitCount > 0)
                m_buffer[m_pos++] = (byte)m_bitBuf;
            m_bitBuf = 0;
            m_bitCount = 0;
        }

        /// <summary>Writes value little-endian.</summary>
        public void WriteUInt16(ushort value)
        {
            WriteBits(8, (uint)(value & 0xFF));
            WriteBits(8, (uint)(value >> 8));
        }

        public void WriteBytes(byte[] bytes, int offset, int count)
        {
            if (m_bitCount == 0)
            {
                System.Buffer.BlockCopy(bytes, offset, m_buffer, m_pos, count);
                m_pos += count;
            }
            else
                for (int i = 0; i < count; i++)
                    WriteBits(8, bytes[offset + i]);
        }
    }
}
