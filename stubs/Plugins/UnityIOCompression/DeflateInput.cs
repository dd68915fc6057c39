// Stands in for DeflateInput of the Unity.IO.Compression port (System.IO.Compression for Unity): the window of input bytes an encoder reads.
namespace Unity.IO.Compression
{
    public class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int StartIndex { get; set; }
        public int Count { get; set; }

        /// <summary>Marks n bytes at StartIndex as used: the window moves past them.</summary>
        public void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }
}
