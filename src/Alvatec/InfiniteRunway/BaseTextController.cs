namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Measures for editing text in place: where the cursor's line starts and what a text is
    /// made of.
    /// </summary>
    public static class BaseTextController
    {
        public struct CursorAlign
        {
            public float XOffset;
            public float YOffset;
        }

        /// <summary>
        /// An edited line starts at the left edge of its container, so a tap is measured from 0.
        /// </summary>
        public static CursorAlign MeasureCursorAlign(int font, int position)
        {
            return new CursorAlign { XOffset = 0 };
        }

        /// <summary>
        /// The size of a text in the font: its width and height.
        /// </summary>
        public static CursorAlign MeasureCursorAlign(int font, string text)
        {
            var size = InfiniteRunwayGame.Instance.RenderingContext.MeasureString(font, text);
            return new CursorAlign { XOffset = size.X, YOffset = size.Y };
        }

        public static CharacterTypeCount MeasureCharType(string text)
        {
            var count = new CharacterTypeCount();
            foreach (char c in text)
                if (char.IsLetter(c))
                    count.LETTERS++;
            return count;
        }
    }
}
