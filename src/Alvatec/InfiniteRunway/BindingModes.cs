namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Which way a binding carries values: once, from the source to the control, or both ways.
    /// </summary>
    public enum BindingModes
    {
        OneTime,
        OneWay,
        TwoWay
    }
}
