namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// One finger in one frame: which finger and what it did.
    /// </summary>
    public partial struct TouchInput
    {
        public int ID;
        public TouchInputState State;

        public TouchInput(int id, TouchInputState state)
        {
            ID = id;
            State = state;
        }
    }
}
