namespace Alvatec.InfiniteRunway
{
    /// <summary>Method to use when selecting an option in a jog view</summary>
    public enum SelectionMethod
    {
        /// <summary>Items have already been fully loaded and can be instantly animated to position them underneath the jog control's highlight window</summary>
        Direct,

        /// <summary>Items must be fully loaded before instant animation can occur</summary>
        Jog
    }
}
