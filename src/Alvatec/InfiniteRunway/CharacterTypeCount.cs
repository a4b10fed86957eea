namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// How many characters of a text are letters.
    /// </summary>
    public struct CharacterTypeCount
    {
        public int LETTERS;
    }
}
