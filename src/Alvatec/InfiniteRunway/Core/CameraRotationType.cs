namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>Defines the type of rotation to perform when rotating the camera</summary>
    public enum CameraRotationType
    {
        /// <summary>Only rotates the camera's viewport by adjusting its angles, not its location</summary>
        /// <remarks>Has a movement smoothing effect during rotation</remarks>
        RotatingInPlace = 1,

        /// <summary>Orbits the camera around a fixed point by adjusting its angles and location</summary>
        /// <remarks>Does not have any motion smoothing; the camera immediately starts moving/rotating to make
        /// the effect feel a bit more immersive</remarks>
        RotatingAroundObject = 0
    }
}
