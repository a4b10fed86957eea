using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// An aircraft as the aircraft page lists it: in its catalogue group, at its tier (Pro for
    /// subscribers only, else Basic), with the livery it is shown in first.
    /// </summary>
    public partial class AircraftDataModel
    {
        public string GroupName { get; set; }

        public string Level => IsProOnly ? "Pro" : "Basic";

        public bool IsFirstParty => GroupName == null || !GroupName.StartsWith("Third Party");

        public LiveryDefinition DefaultLivery => Liveries?.FirstOrDefault(x => x.IsDefault) ?? Liveries?.FirstOrDefault();
    }
}
