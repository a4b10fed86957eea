/*
 * Builds the aircraft's IFR check-in with a controller. Updating the options copies any procedure
 * assigned on the aircraft's flight strip. Sending stamps the current altitude, rounded to
 * hundreds of feet. ToString combines these into the spoken or displayed call, and adds a
 * descend-via clause only for STAR procedures.
 */
using System;
using System.Text;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftCheckinRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string ProcedureName { get; set; }

        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { get; set; }

        [ProtoMember(3)]
        public int Altitude { get; set; }

        public AircraftCheckinRequest()
        {
            Label = "Check in (IFR)";
        }

        public override void UpdateMessageOptions()
        {
            ATCFlightStrip strip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
            string assignedName;
            string assignedType;
            // Both strip entries must exist; otherwise ProcedureName and ProcedureType keep their
            // earlier values. Enum.Parse ignores case here and throws if the stored text names no
            // ATCProcedureType.
            if (strip.State.TryGetValue(EntityState.ProcedureName, out assignedName) && strip.State.TryGetValue(EntityState.ProcedureType, out assignedType))
            {
                ProcedureName = assignedName;
                ProcedureType = (ATCProcedureType)Enum.Parse(typeof(ATCProcedureType), assignedType, true);
            }
            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            if (ATCUtilities.CurrentAirplaneEntity != null && ATCUtilities.CurrentAirplaneEntity.LastPosition != null)
            {
                // Rounds to the nearest hundred feet using Math.Round's default round-to-even
                // rule. For example, 4,250 ft gives 42.5, which rounds to 42, so 4,200.
                Altitude = (int)(Math.Round(ATCUtilities.CurrentAirplaneEntity.LastPosition.Altitude / 100d) * 100d);
            }
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            // An Altitude of zero, including one never set because no position was known, yields
            // the short call without an altitude.
            if (this.Altitude == 0)
            {
                return string.Format("{0}, {1}, with you", Receiver.ToString(synth), Emitter.ToString(synth));
            }
            StringBuilder buff = new StringBuilder();
            // Speech gets bare digits; display gets group separators and "ft".
            buff.AppendFormat("{0}, {1}, with you at {2}{3}", Receiver.ToString(synth), Emitter.ToString(synth), synth ? this.Altitude.ToString() : this.Altitude.ToString("n0"), synth ? string.Empty : "ft");
            // Procedures of any type other than STAR add nothing to the call.
            if (!string.IsNullOrEmpty(this.ProcedureName) && this.ProcedureType == ATCProcedureType.STAR)
            {
                string assignedProcedure = this.ProcedureName;
                if (synth)
                {
                    assignedProcedure = ATCUtilities.SynthesizeProcedureName(assignedProcedure);
                }
                buff.AppendFormat(", descending via {0} arrival", assignedProcedure);
            }
            return buff.ToString();
        }
    }
}
