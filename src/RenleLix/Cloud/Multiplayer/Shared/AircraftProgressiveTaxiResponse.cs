/*
 * Aircraft acknowledgement of a progressive taxi instruction. It reads the code of the first
 * option the controller chose in GroundProgressiveTaxiRequest, maps it to a fixed phrase and
 * appends the emitter's text.
 */
using System.Linq;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftProgressiveTaxiResponse : ATCMessage
    {
        public AircraftProgressiveTaxiResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundProgressiveTaxiRequest));
        }

        public override bool IsAcknowledge => true;

        public override string ToString(bool synth)
        {
            var response = ParentMessageOptions.FirstOrDefault();

            var sb = string.Empty;
            // Codes 1, 6 and 8 all give "Roger" and 9 gives "Wilco". Code 7 also reads back the
            // second parent option. An unmatched code leaves the phrase empty, so the result
            // starts with ", ".
            if (response.Code == "1")
            {
                sb = "Roger";
            }
            else if (response.Code == "2")
            {
                sb = "Left on the next taxiway";
            }
            else if (response.Code == "3")
            {
                sb = "Right on the next taxiway";
            }
            else if (response.Code == "4")
            {
                sb = "Continuing ahead";
            }
            else if (response.Code == "9")
            {
                sb = "Wilco";
            }
            else if (response.Code == "5")
            {
                sb = "Making 180";
            }
            else if (response.Code == "6" || response.Code == "8")
            {
                sb = "Roger";
            }
            else if (response.Code == "7")
            {
                sb = $"Crossing {ParentMessageOptions[1].ToString(synth)}";
            }

            return $"{sb}, {Emitter.ToString(synth)}";
        }
    }
}
