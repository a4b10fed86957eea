/*
 * Taxiway line item that keeps IsValidTaxiwayLine in step with its name, paint line type and
 * usage. Each of those three setters reruns ValidateTaxiwayLine; the name does so through the
 * ValidateName override. The item also measures its path length from the node locations, and it
 * carries category, direction, surface and lighting data.
 */
using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerTaxiwayLine : PathBasedSceneryItem
    {
        public const int MaxTaxiwayNameSize = 4;

        [PropertyName("Category", "", 1)]
        public Category Category { get; set; }

        [PropertyName("Direction", "", 1)]
        public GraphEdgeDirection Direction { get; set; }

        private LineType paintLineType;

        [PropertyName("Line Type", "", 1)]
        public LineType PaintLineType
        {
            get
            {
                return paintLineType;
            }
            set
            {
                paintLineType = value;
                ValidateTaxiwayLine();
            }
        }

        private Usage usage;

        [PropertyName("Taxiway Network Usage", "", 1)]
        public Usage Usage
        {
            get
            {
                return usage;
            }
            set
            {
                usage = value;
                ValidateTaxiwayLine();
            }
        }

        internal float Width;

        internal RectangleF TextureCoordinates;

        public SurfaceType Surface;

        public bool IsValidTaxiwayLine { get; set; }

        [PropertyName("Lights Type", "", 1)]
        public TaxiwayLightType LightsType { get; set; }



        /// <summary>
        /// Validation runs before the base hook. Name already holds the new value because the base
        /// setter assigns it first.
        /// </summary>
        protected override void ValidateName()
        {
            ValidateTaxiwayLine();
            base.ValidateName();
        }

        public float BoundingBoxMinSize;

        /// <summary>
        /// Only Aircraft usage can give a valid line. For the five listed paint types, the name
        /// must be exactly APRON, compared case-sensitively, or at most four characters of digits
        /// and uppercase letters. Every other paint type is valid outright. For example, A12 and an
        /// empty name pass, while Ab and ALPHA fail.
        /// </summary>
        public void ValidateTaxiwayLine()
        {
            IsValidTaxiwayLine = false;
            if (Usage == Usage.Aircraft)
            {
                if (PaintLineType == LineType.TaxiwayPaintNonMoveArea 
                    || PaintLineType == LineType.CommonNodeRightAlley 
                    || PaintLineType == LineType.TaxiShoulderBoundary 
                    || PaintLineType == LineType.TaxiHoldBox    // Not official - for holding short of atc taxiways
                    || PaintLineType == LineType.EdgeSpeedLine)
                {
                    if (string.Compare(Name, "APRON", false) != 0)
                    {
                        if (Name.Length > MaxTaxiwayNameSize || !IsAllUpper(Name))
                        {
                            IsValidTaxiwayLine = false;
                            return;
                        }
                    }
                    IsValidTaxiwayLine = true;
                }
                else
                {
                    IsValidTaxiwayLine = true;
                }
            }
        }
        /// <summary>
        /// Sums the distances between consecutive node locations; zero or one node gives 0.
        /// </summary>
        internal double GetLength()
        {
            double result = 0;
            for (int i = 0; i < Coordinates.Count - 1; i++)
            {
                result += Coordinate.Distance(Coordinates[i].Location, Coordinates[i + 1].Location);
            }
            return result;
        }

        /// <summary>
        /// Returns true when every character is numeric or uppercase, and also for an empty string.
        /// Lowercase letters, spaces and punctuation make it false.
        /// </summary>
        private static bool IsAllUpper(string input)
        {
            for (int i = 0; i < input.Length; i++)
            {
                if (!char.IsNumber(input[i]) && !char.IsUpper(input[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
