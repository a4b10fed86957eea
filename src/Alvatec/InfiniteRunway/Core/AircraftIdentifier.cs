namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft whose exterior lights flash in their own patterns.
    /// </summary>
    public enum AircraftIdentifier
    {
        Unknown,
        Boeing737_700,
        Boeing737_800,
        Boeing737_MAX8,
        Boeing757_200,
        Boeing757_300,
        Boeing777_200,
        Boeing777_300ER,
        Boeing777_8X,
        Boeing777_WCF,
        AirbusA350,
        BAE146_200,
    }
}
