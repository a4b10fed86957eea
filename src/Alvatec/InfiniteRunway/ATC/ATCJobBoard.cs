using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The zones of an airport's frequencies.
    /// </summary>
    public enum AtcZone { Tower, Unicom, Ctaf, Satellite }

    /// <summary>
    /// A job of the controller: a facility's zone to work.
    /// </summary>
    public class ATCEntityJob
    {
        public WorldEntity Entity { get; set; }

        public AtcZone Zone { get; set; }

        public string ZonedFrequency => Frequency.IDFromEntityZone(Entity, Zone);
    }

    /// <summary>
    /// The controller's jobs in the session and the frequencies tuned for them.
    /// </summary>
    public class ATCJobBoard
    {
        public List<ATCEntityJob> Jobs { get; } = new List<ATCEntityJob>();

        public List<ATCEntityJob> ControlledJobs => Jobs;

        public int Count => Jobs.Count;

        public List<FrequencyInfo> Frequencies { get; } = new List<FrequencyInfo>();

        public IEnumerable<FrequencyInfo> GetFrequencyInfos(WorldEntity entity, AtcZone zone)
        {
            var id = Frequency.IDFromEntityZone(entity, zone);
            return Frequencies.Where(f => f.ID == id);
        }
    }
}
