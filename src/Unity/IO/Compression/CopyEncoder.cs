using System;

namespace Unity.IO.Compression
{
    internal class CopyEncoder
    {
        // Buffer most copy encoding to this many bytes.
        private const int PaddingSize = 1 + sizeof(int);    // 1 byte for 3 header bits and 4 bytes for Len and NLen.
        /// <summary>
        /// The count is capped at 65536 - 5 = 65531, so it always fits the 16-bit LEN field.
        /// </summary>
        private const int MaxUncompressedBlockSize = 65536;
        public CopyEncoder() { }

        // Encodes from input to output using the uncompressed block (BTYPE == 00) deflate strategy
        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            // This method tries to output exactly the remaining input data.
            int count = 0;
            // With null input, an empty stored block is written: LEN 0, NLEN 0xFFFF.
            if (input != null)
            {
                // Reserves room for the header byte, LEN/NLEN and any pending bits so the block
                // fits the free space.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                if (count > MaxUncompressedBlockSize - PaddingSize) // saturate to MaxUncompressedBlockSize.
                    count = MaxUncompressedBlockSize - PaddingSize;
            }

            // Write block header and length data
            if (isFinal)
                output.WriteBits(3, 1u);
            else
                output.WriteBits(3, 0u);
            // Stored-block LEN must start on a byte boundary.
            output.FlushBits(); // flush to get byte aligned.
            // The cast never truncates, because count is at most 65531.
            WriteLenNLen((ushort)count, output);

            if (input != null && count > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

        // Write two 16-bit length fields, the original length and its complement.
        // Assume there is enough space in the output buffer
        private void WriteLenNLen(ushort len, OutputBuffer output)
        {
            output.WriteUInt16(len);
            // For example, len 5 (0x0005) gives NLEN 0xFFFA; a reader checks that the two fields
            // match.
            ushort invLen = (ushort)~len; // One's complement
            output.WriteUInt16(invLen);
        }
    }
}
