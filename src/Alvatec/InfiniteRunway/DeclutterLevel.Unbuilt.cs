namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines varying levels of "decluttering" that may be performed on map traffic</summary>
    /// <remarks>Lower level of declutter shows map traffic closer together</remarks>
    public enum DeclutterLevel
    {
        /// <summary>Show all traffic</summary>
        All = 0,
        /// <summary>Show all traffic except ground</summary>
        One = 1,
        /// <summary>Show either all airborne traffic, or all traffic outside of the ATC service perimeter if enabled</summary>
        Two = 2,
        /// <summary>Show only the traffic closest to the iPad's current position</summary>
        Three
    }

}
