// Stands in for the LZ4 package's LZ4Codec (namespace LZ4), handing on to K4os.Compression.LZ4.
using System.IO;

namespace LZ4
{
    public static class LZ4Codec
    {
        /// <summary>
        /// The largest size an input of this length can take once encoded.
        /// </summary>
        public static int MaximumOutputLength(int inputLength)
        {
            return global::K4os.Compression.LZ4.LZ4Codec.MaximumOutputSize(inputLength);
        }

        /// <summary>
        /// Decodes one LZ4 block and returns the decoded length; outputLength is the room there is.
        /// Throws if the block is corrupt or does not fit.
        /// </summary>
        public static int Decode(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength, bool knownOutputLength = false)
        {
            int length = global::K4os.Compression.LZ4.LZ4Codec.Decode(input, inputOffset, inputLength, output, outputOffset, outputLength);
            if (length < 0)
                throw new InvalidDataException("LZ4 block is corrupt or larger than the output.");
            return length;
        }
    }
}
