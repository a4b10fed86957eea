/*
 * Holds a fuel burn grid in kilograms per engine per hour, keyed by altitude and N1 percent, and
 * serializable through both DataContract and protobuf-net. GetValue uses GetIndex to find the
 * bracketing pair on each sorted axis and blends the four corner cells bilinearly, while
 * PrintTable renders the same grid as text.
 */
using Alvatec.Framework;
using ProtoBuf;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Alvatec.InfiniteRunway.Core;

/// <summary>
/// protobuf-net creates instances without running the constructor, so a deserialized object holds
/// only what the stream supplied.
/// </summary>
[DataContract]
[ProtoContract(SkipConstructor = true)]
public class FuelBurnData
{
    [DataMember]
    [ProtoMember(1)]
    public float[] Altitudes { get; set; }

    [DataMember]
    [ProtoMember(2)]
    public float[] N1 { get; set; }

    [DataMember]
    [ProtoMember(3)]
    public float[][] Data { get; set; }

    public FuelBurnData(float[] altitudes, float[] n1s, float[][] data)
    {
        this.Altitudes = altitudes;
        this.N1 = n1s;
        this.Data = data;
    }

    public string PrintTable()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("Fuel Burn in KG/ENG/HR:\n");
        sb.AppendFormat("{0,-5}\t", "N1");
        foreach (float alt in this.Altitudes)
        {
            sb.AppendFormat("{0,-5}\t", alt);
        }
        sb.AppendLine();
        for (int i = 0; i < this.N1.Length; i++)
        {
            sb.AppendFormat("{0,-5}%\t", this.N1[i]);
            for (int j = 0; j < this.Altitudes.Length; j++)
            {
                // Rows are N1 values and columns are altitudes, so the indices are swapped
                // relative to Data's layout.
                sb.AppendFormat("{0,-5}\t", Math.Round(this.Data[j][i]));
            };
            sb.AppendLine();
        };

        return sb.ToString();
    }

    /// <param name="n1">Percentage from 0.00-1.00 or n%/100</param>
    /// <param name="altitude">Altitude in feet</param>
    public float GetValue(float n1, float altitude)
    {
        // Converts the 0-1 fraction into the percent units that N1 stores.
        n1 *= 100;
        // Capping at Length-2 always leaves a higher neighbour, so each axis needs at least two
        // entries. For example, altitude 25000 in {0,10000,20000} gives index 2, capped to 1,
        // which pairs 10000 with 20000 at a blend factor of 1.5.
        int alt_low = Math.Min(Altitudes.Length - 2, GetIndex(this.Altitudes, altitude));
        int alt_high = Math.Min(Altitudes.Length - 1, alt_low + 1);
        int n1_low = Math.Min(N1.Length - 2, GetIndex(this.N1, n1));
        int n1_high = Math.Min(N1.Length - 1, n1_low + 1);

        float v00 = this.Data[alt_low][n1_low];
        float v01 = this.Data[alt_low][n1_high];
        float v10 = this.Data[alt_high][n1_low];
        float v11 = this.Data[alt_high][n1_high];

        float vertl = LerpUtils.Lerp(v00, v01, (n1 - this.N1[n1_low]) / (this.N1[n1_high] - this.N1[n1_low]));
        float verth = LerpUtils.Lerp(v10, v11, (n1 - this.N1[n1_low]) / (this.N1[n1_high] - this.N1[n1_low]));
        float result = LerpUtils.Lerp(vertl, verth, (altitude - this.Altitudes[alt_low]) / (this.Altitudes[alt_high] - this.Altitudes[alt_low]));

        return result;
    }

    private int GetIndex(float[] data, float altitude)
    {
        // BinarySearch needs ascending data, and a miss returns the complement of the insertion
        // point. For example, 15000 in {0,10000,20000} returns -3, and ~(-3) - 1 gives 1.
        int index = Array.BinarySearch(data, altitude);
        if (index < 0)
        {
            index = ~index - 1;
        }
        // Values below the first entry give -1, which is clamped to 0.
        index = (index < 0) ? 0 : index;
        return index;
    }
}
