namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// How a component takes a supply: a bulb lights at any voltage, others need their voltage limit.
    /// </summary>
    public enum OverVoltageType
    {
        None,
        Bulb
    }
}
