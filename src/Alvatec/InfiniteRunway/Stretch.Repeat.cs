namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines how an asset is to be stretched to fill a control</summary>
    public enum Stretch
    {
        /// <summary>Asset is presented with its original size ratio</summary>
        Uniform,
        /// <summary>Asset is presented with its original size ratio, and is clipped</summary>
        None,
        /// <summary>Asset is presented to fit the area with its original size ratio</summary>
        UniformToFill,
        /// <summary>Asset is presented to fit the area by resizing</summary>
        Fill
    }
}
