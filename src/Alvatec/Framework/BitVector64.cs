/*
 * Packs several small unsigned values into one 64-bit Data field. CreateSection chains sections so
 * that each one starts where the previous section's bits end, and the indexer reads or writes a
 * value through a section's mask and offset.
 */
namespace Alvatec.Framework
{
    /// <summary>
    /// 64-bit counterpart of System.Collections.Specialized.BitVector32's sections: each section
    /// holds values 0..maxValue in the bits right after the previous section.
    /// </summary>
    public struct BitVector64
    {
        public long Data;

        public struct Section
        {
            public long Mask;
            public int Offset;
        }

        public static Section CreateSection(int maxValue)
        {
            return CreateSection(maxValue, new Section());
        }

        public static Section CreateSection(int maxValue, Section previous)
        {
            int bits = 0;
            // For a maxValue of 5, the values 1, 2 and 4 are all at most 5, so bits ends at 3 and
            // the mask is 7. A maxValue of 0 gives an empty mask.
            while (bits < 31 && (1 << bits) <= maxValue)
                bits++;
            return new Section { Mask = (1L << bits) - 1, Offset = previous.Offset + BitCount(previous.Mask) };
        }

        private static int BitCount(long mask)
        {
            return System.Numerics.BitOperations.PopCount((ulong)mask);
        }

        public int this[Section section]
        {
            get { return (int)((Data >> section.Offset) & section.Mask); }
            // Clears the section's old bits first, then cuts the new value to the mask so it can't
            // spill into the neighbouring sections.
            set { Data = (Data & ~(section.Mask << section.Offset)) | ((value & section.Mask) << section.Offset); }
        }

        public void Clear()
        {
            Data = 0;
        }
    }
}
