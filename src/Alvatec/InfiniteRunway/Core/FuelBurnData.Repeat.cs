/*
 * Holds a fuel-burn table: an altitude axis, an N1 axis and a jagged grid of values, stored in
 * both DataContract and protobuf form under tags 1 to 3. The constructor keeps the three arrays it
 * is given by reference and checks nothing about their lengths.
 */
namespace Alvatec.InfiniteRunway.Core
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract, ProtoContract]
    public class FuelBurnData
    {
        [DataMember, ProtoMember(1)]
        public float[] Altitudes
        {
            get
            {
                return this.altitudes;
            }
            set
            {
                this.altitudes = value;
            }
        }
        private float[] altitudes;

        [DataMember, ProtoMember(2)]
        public float[] N1
        {
            get
            {
                return this.n1;
            }
            set
            {
                this.n1 = value;
            }
        }
        private float[] n1;

        [DataMember, ProtoMember(3)]
        public float[][] Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
        private float[][] data = null;

        /// <summary>
        /// There is no parameterless constructor, so every instance is built from all three arrays
        /// at once.
        /// </summary>
        public FuelBurnData(float[] altitudes, float[] n1s, float[][] data)
        {
            this.altitudes = altitudes;
            this.n1 = n1s;
            this.data = data;
        }
    }
}
