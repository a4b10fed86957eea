using System;

using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Footprint-based building; height and roof depth are clamped on assignment.
    /// </summary>
    public class SceneryManagerProceduralBuildingItem : PathBasedSceneryItem
    {
        /// <summary>
        /// Constant max height of workitems. Don't change this value, but is the source of truth.
        /// </summary>
        public const float MaxBuildingHeight = 120.0f;

        /// <summary>
        /// Maximum roof depth of auto generated roofs
        /// </summary>
        public const float MaxRoofDepth = 10.0f;

        private float height = 0.0f;

        [PropertyName("Height", "", 3)]
        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                // Clamped to the range 0 to 120; for example 150 becomes 120 and -5 becomes 0.
                height = Math.Max(0.0f, Math.Min(MaxBuildingHeight, value));
            }
        }

        [PropertyName("Roof Orientation", "", 4)]
        [PropertySettings(0, 360, 0.1f)]
        public float RoofOrientation { get; set; }

        /// <summary>
        /// The reference to the facade
        /// </summary>
        [PropertyName("Facade", "", 3)]
        public BuildingBuilder.FacadesDefinition FacadeDefinition
        {
            get
            {
                return facadeDefinition;
            }
            set
            {
                // Setting null keeps the previous FacadeRefName, so the reference survives while
                // facade data is unloaded.
                facadeDefinition = value;
                if (value != null)
                {
                    FacadeRefName = value.RefName;
                }
            }
        }

        /// <summary>
        /// Used to manage loading the correct facades when the actual facade data is not loaded.
        /// </summary>
        public string FacadeRefName { get; set; }

        public FacadeAssignmentItem[] FacadeAssignmemts { get; set; }

        private float roofDepth = 1.0f;

        [PropertyName("Roof Depth", "", 3)]
        public float RoofDepth
        {
            get
            {
                return roofDepth;
            }
            set
            {
                // Clamped by the building height limit, not MaxRoofDepth, so values up to 120 are
                // kept.
                roofDepth = Math.Max(0.0f, Math.Min(MaxBuildingHeight, value));
            }
        }

        private BuildingBuilder.FacadesDefinition facadeDefinition;
    }
}
