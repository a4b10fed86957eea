using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Table-based airfoil; each setter only stores its value, and UpdateLift and UpdateDrag work
    /// out the lift and drag from them.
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
            get { return parentSection; }
            set { parentSection = value; }
        }

        /// <summary>
        /// Drag lookup tables, declared but never assigned in this class.
        /// </summary>
        private TableInterpolator liftInducedDragInterpolation;
        private TableInterpolator waveDragInterpolator;

        public double Area
        {
            get { return area; }
            set { area = value; }
        }

        public double Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }

        public double Camber
        {
            get { return camber; }
            set { camber = value; }
        }

        public double FlapAngle
        {
            get { return flapAngle; }
            set { flapAngle = value; }
        }

        public double AngleOfAttack
        {
            get { return angleOfAttack; }
            set { angleOfAttack = value; }
        }

        public double AspectRatio
        {
            get { return aspectRatio; }
            set { aspectRatio = value; }
        }

        public double DragForce
        {
            get { return dragForce; }
            set { dragForce = value; }
        }

        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public double LiftCoeficient
        {
            get { return liftCoeficient; }
            set { liftCoeficient = value; }
        }

        public float StallProximity
        {
            get { return stallProximity; }
            set { stallProximity = value; }
        }

        public bool UpdateStallData
        {
            get { return updateStallData; }
            set { updateStallData = value; }
        }

        public int StallSectionIndex
        {
            get { return stallSectionIndex; }
            set { stallSectionIndex = value; }
        }

        public double LiftForce
        {
            get { return liftForce; }
            set { liftForce = value; }
        }

        /// <summary>
        /// The lift coefficient at the angle of attack from the lift tables of the section's part,
        /// its root's and its tip's blended by where the section lies between them, each read
        /// between the tables of the flap deflections either side of the flap angle, times the
        /// section's lift multiplier; the lift force 1/2 rho v² S C_L with the air's density at the
        /// aircraft's altitude. No airflow gives none.
        /// </summary>
        public void UpdateLift()
        {
            WingPartDefinition part = parentSection.ParentPartDefinition;
            if (velocity <= 0 || double.IsNaN(angleOfAttack) || part == null)
            {
                liftCoeficient = 0;
                liftForce = 0;
                return;
            }
            double root = LiftCoefficient(part.RootLiftParametersTable), tip = LiftCoefficient(part.TipLiftParametersTable);
            liftCoeficient = (root + (tip - root) * parentSection.SectionRatioFromRoot) * parentSection.LiftParameters.LiftMultiplier;
            liftForce = 0.5 * UserAircraft.AirDensity(parentSection.Aircraft.State.AltitudeMSL) * velocity * velocity * area * liftCoeficient;
        }

        /// <summary>
        /// Of tables sorted by flap deflection, largest first, the lift coefficient between the two
        /// whose deflections lie either side of the flap angle; beyond them, the nearest one's.
        /// </summary>
        double LiftCoefficient(System.Collections.Generic.List<PartLiftParameters> tables)
        {
            if (tables == null || tables.Count == 0)
                return 0;
            int i = tables.FindLastIndex(t => t.RawAngleOf >= flapAngle);
            if (i < 0 || i == tables.Count - 1)
                return tables[System.Math.Max(i, 0)].GetLiftCoefficient(angleOfAttack);
            PartLiftParameters above = tables[i], below = tables[i + 1];
            double t = (flapAngle - below.RawAngleOf) / (above.RawAngleOf - below.RawAngleOf);
            return MathHelper.Lerp((float)below.GetLiftCoefficient(angleOfAttack), (float)above.GetLiftCoefficient(angleOfAttack), (float)t);
        }

        /// <summary>
        /// The whole drag: the parasitic drag given, the lift-induced drag 1/2 rho v² S k C_L² /
        /// (pi AR) and the wave drag given.
        /// </summary>
        public void UpdateDrag()
        {
            liftInducedDrag = aspectRatio > 0 && velocity > 0
                ? 0.5 * UserAircraft.AirDensity(parentSection.Aircraft.State.AltitudeMSL) * velocity * velocity * area * k * liftCoeficient * liftCoeficient / (System.Math.PI * aspectRatio)
                : 0;
            dragForce = parasiticDrag + liftInducedDrag + waveDrag;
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
            get { return parasiticDrag; }
            set { parasiticDrag = value; }
        }

        public double LiftInducedDrag
        {
            get { return liftInducedDrag; }
            set { liftInducedDrag = value; }
        }

        public double ExposedArea
        {
            get { return exposedArea; }
            set { exposedArea = value; }
        }

        public double ExposedRatio
        {
            get { return exposedRatio; }
            set { exposedRatio = value; }
        }

        public double FlapParasiticDrag
        {
            get { return flapParasiticDrag; }
            set { flapParasiticDrag = value; }
        }

        public double WingParasiticDrag
        {
            get { return wingParasiticDrag; }
            set { wingParasiticDrag = value; }
        }

        public double WaveDrag
        {
            get { return waveDrag; }
            set { waveDrag = value; }
        }

        public double GroundEffectLiftMultiplier
        {
            get { return groundEffectLiftMultiplier; }
            set { groundEffectLiftMultiplier = value; }
        }

        public double GroundEffectAboveGroundRatio
        {
            get { return groundEffectAboveGroundRatio; }
            set { groundEffectAboveGroundRatio = value; }
        }
    }
}
