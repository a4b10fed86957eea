/*
 * Models a radio frequency stored as an integer count of thousandths, e.g. 121500 for 121.500.
 * FrequencyValue converts between that count and the decimal value, and the text helpers format
 * the count to two decimals for display. The class is serialized both as a protobuf contract and
 * as a data contract.
 */
using Alvatec.Framework;
using System.Runtime.Serialization;
using ProtoBuf;
namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    [DataContract]
    public partial class Frequency
    {
        [ProtoMember(1)]
        [DataMember]
        public FrequencyType FrequencyType { get { return _FrequencyType; } set { _FrequencyType = value; } }
        [DataMember]
        [ProtoMember(2)]
        public string Name { get { return _Name; } set { _Name = value; } }
        [ProtoMember(3)]
        [DataMember]
        public int IntegerFrequency
        {
            get { return _IntegerFrequency; }
            set
            {
                _IntegerFrequency = value;
                
            }
        }
        [ProtoMember(4)]
        [DataMember]
        public double FrequencyValue
        {
            // Divides the stored thousandths back out, so 121500 reads as 121.5.
            get { return (double)IntegerFrequency / 1000; }
            set
            {
                // The value is rounded to the nearest thousandth, so any finer fraction is dropped.
                IntegerFrequency = (int)System.Math.Round(value * 1000);
                _Frequency = value;
            }
        }
        /// <summary>
        /// The frequency's id in the aviation data, the airport it belongs to, and the ids of the
        /// airports it serves when it has none of its own; set by the aviation data's searches.
        /// </summary>
        public System.Guid FrequencyID { get; set; }
        public AirportDefinition Airport { get; set; }
        public int[] Airports { get; set; }
        public string FriendlyName => Name;
        public static event MessageReceivedEventHandler MessageReceived_Global;
        public event MessageReceivedEventHandler MessageReceived;
         private FrequencyType _FrequencyType = FrequencyType.Unknown;
         private string _Name = string.Empty;
         private int _IntegerFrequency;
         private double _Frequency;

         

         /// <summary>
         /// frequency is in thousandths, the same unit as IntegerFrequency, not the decimal value.
         /// </summary>
         public Frequency(int frequency, FrequencyType type, string Name)
         {
             _IntegerFrequency = frequency;
             _FrequencyType = type;
             _Name = Name;
         }

         public Frequency()
         {
         }

         /// <summary>
         /// Formats as e.g. "121.50 (Tower)" from the stored count and the name.
         /// </summary>
         public override string ToString()
         {
             return string.Format("{0:#0.00} ({1})", ConvertFrequencyToText(_IntegerFrequency), _Name);
         }

         public string ToFreqString()
         {
             return ConvertFrequencyToText(_IntegerFrequency);
         }

         public string ToShortString()
         {
             return string.Format("{0}", ConvertFrequencyToText(_IntegerFrequency), _Name);
         }

        /// <summary>
        /// Formats a value already in decimal units, unlike the int overload, which expects
        /// thousandths.
        /// </summary>
        public static string ConvertFrequencyToText(double frequency)
        {
            return string.Format("{0:#0.00}", frequency);
        }

        /// <summary>
        /// Divides by 1000 and keeps two decimals, so 121500 gives "121.50"; the decimal separator
        /// follows the current culture.
        /// </summary>
        public static string ConvertFrequencyToText(int frequency)
        {
            return string.Format("{0:#0.00}", ((double)frequency / 1000));
        }
    }
}
