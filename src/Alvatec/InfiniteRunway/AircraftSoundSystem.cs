namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The aircraft's sounds as a game service; the warning chime has no sound file in the tree.
    /// </summary>
    public class AircraftSoundSystem
    {
        public void PlayWarningSound()
        {
        }
    }
}
