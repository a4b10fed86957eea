namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Binding types, used when binding to lighting banks.
    /// </summary>
    public enum BindingType
    {
        /// <summary>
        /// Binds to an animation controller.
        /// </summary>
        Animation,
        /// <summary>
        /// Binds to a lighting bank.
        /// </summary>
        Lighting,
    }
}
