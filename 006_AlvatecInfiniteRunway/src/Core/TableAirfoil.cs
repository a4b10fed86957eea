using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Table-based airfoil; each setter only stores its value, and no calculation runs here.
    /// </summary>
    public class TableAirfoil : IAirfoil
    {
        WingSection parentSection;
        double area;
        double thickness;
        double camber;
        double flapAngle;
        double angleOfAttack;
        double aspectRatio;
        double dragForce;
        double velocity;
        double liftCoeficient;
        float stallProximity;
        bool updateStallData;
        /// <summary>
        /// Which wing section the stall data belongs to; only meaningful together with
        /// UpdateStallData.
        /// </summary>
        int stallSectionIndex;
        double liftForce;
        double lastLiftCoeficient;
        double lastAngle;
        /// <summary>
        /// Constant factor kept alongside the drag terms.
        /// </summary>
        const double k = 1.1;
        double parasiticDrag;
        double liftInducedDrag;
        /// <summary>
        /// ExposedArea and ExposedRatio are stored separately, and neither is derived from the
        /// other here.
        /// </summary>
        double exposedArea;
        double exposedRatio;
        double flapParasiticDrag;
        double wingParasiticDrag;
        double waveDrag;
        double groundEffectLiftMultiplier;
        double groundEffectAboveGroundRatio;

        public WingSection ParentSection
        {
            set { parentSection = value; }
        }

        /// <summary>
        /// Drag lookup tables, declared but never assigned in this class.
        /// </summary>
        private TableInterpolator liftInducedDragInterpolation;
        private TableInterpolator waveDragInterpolator;

        public double Area
        {
            set { area = value; }
        }

        public double Thickness
        {
            set { thickness = value; }
        }

        public double Camber
        {
            set { camber = value; }
        }

        public double FlapAngle
        {
            set { flapAngle = value; }
        }

        public double AngleOfAttack
        {
            set { angleOfAttack = value; }
        }

        public double AspectRatio
        {
            set { aspectRatio = value; }
        }

        public double DragForce
        {
            set { dragForce = value; }
        }

        public double Velocity
        {
            set { velocity = value; }
        }

        public double LiftCoeficient
        {
            set { liftCoeficient = value; }
        }

        public float StallProximity
        {
            set { stallProximity = value; }
        }

        public bool UpdateStallData
        {
            set { updateStallData = value; }
        }

        public int StallSectionIndex
        {
            set { stallSectionIndex = value; }
        }

        public double LiftForce
        {
            set { liftForce = value; }
        }

        public void UpdateLift()
        {
            
        }

        public void UpdateDrag()
        {
            
        }

        public string Name
        {
            // Name and Description are fixed, the same for every instance whatever tables are set.
            get { return "Clark Y"; }
        }

        public string Description
        {
            get { return "This is a special type of airfoil very good for low speed aircrafts."; }
        }

        public double ParasiticDrag
        {
            set { parasiticDrag = value; }
        }

        public double LiftInducedDrag
        {
            set { liftInducedDrag = value; }
        }

        public double ExposedArea
        {
            set { exposedArea = value; }
        }

        public double ExposedRatio
        {
            set { exposedRatio = value; }
        }

        public double FlapParasiticDrag
        {
            set { flapParasiticDrag = value; }
        }

        public double WingParasiticDrag
        {
            set { wingParasiticDrag = value; }
        }

        public double WaveDrag
        {
            set { waveDrag = value; }
        }

        public double GroundEffectLiftMultiplier
        {
            set { groundEffectLiftMultiplier = value; }
        }

        public double GroundEffectAboveGroundRatio
        {
            set { groundEffectAboveGroundRatio = value; }
        }
    }
}
