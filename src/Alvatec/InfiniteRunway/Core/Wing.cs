using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class Wing : IDisposable
    {
        public UserAircraft Aircraft
        {
            set { aircraft = value; }
        }

        UserAircraft aircraft;

        public bool Enabled
        {
            set { enabled = value; }
        }

        bool enabled = false;

        public double TotalLift { get; private set; }
        public double TotalDrag { get; private set; }

        public WingSection[] Sections
        {
            set { wingSections = value; }
        }

        WingSection[] wingSections;

        public WingDefinition WingDefinition
        {
            get { return _wingDefinition; }
            set { _wingDefinition = value; }
        }

        WingDefinition _wingDefinition;

        /// <summary>
        /// Lift tables at the wing's root and tip, sampled at each section's angle of attack, and
        /// the tip's tables by camber; unset, each section reads its own.
        /// </summary>
        public PartLiftParameters RootTable { get; set; }
        public PartLiftParameters TipTable { get; set; }
        public PartLiftParameters[] SortedTipCamberTable { get; set; }

        /// <summary>
        /// The time step of the last update, over which the forces are applied.
        /// </summary>
        float dt;

        void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateAirfoil();
        }

        /// <summary>
        /// The wingDefinition argument is passed straight on and not stored in _wingDefinition, so
        /// RecreateSubdivisions later uses whatever the WingDefinition property was set to.
        /// </summary>
        public Wing(WingDefinition wingDefinition, UserAircraft aircraft)
        {
            this.aircraft = aircraft;
            
            CreateSubdivisions(wingDefinition);
            
            UpdateAirfoil();
        }

        /// <summary>
        /// Disposes the sections but leaves the array in place, so a second call disposes them
        /// again.
        /// </summary>
        void DestroySubdvisions()
        {
            if (wingSections != null)
            {
                foreach (var section in wingSections)
                {
                    section.Dispose();
                }
            }
        }

        /// <summary>
        /// Each section gets a table airfoil of its area, aspect ratio, thickness and camber.
        /// </summary>
        void UpdateAirfoil()
        {
            foreach (var section in wingSections)
            {
                section.Airfoil = new TableAirfoil { ParentSection = section, Area = section.Surface, AspectRatio = section.AspectRatio, Thickness = section.Thickness, Camber = section.Camber };
            }
        }

        /// <summary>
        /// Cuts each part into its InnerSectionCount sections, evenly over its share of the span
        /// (Start to End, 0 at the root and 1 at the tip). The wing runs out from
        /// LocalPositionInMeters to the right, or to the left for a left side, turned by its angles
        /// in degrees (X incidence, Y sweep, Z dihedral; mirrored on the left). A section's area is
        /// its part's chord times its length, its twist runs from the part's root twist to its tip
        /// twist, and its control surface is the aircraft's surface for the part's. Its axes have Y
        /// up from the wing and Z forward along the chord.
        /// </summary>
        void CreateSubdivisions(WingDefinition wingDefinition)
        {
            DestroySubdvisions();
            float side = wingDefinition.IsLeftSide ? -1 : 1;
            Matrix rotation = Matrix.CreateFromYawPitchRoll(side * MathHelper.ToRadians((float)wingDefinition.YRotationAngle),
                MathHelper.ToRadians((float)wingDefinition.XRotationAngle), side * MathHelper.ToRadians((float)wingDefinition.ZRotationAngle));
            Vector3 span = Vector3.TransformNormal(Vector3.Right * side, rotation) * (float)wingDefinition.Span;
            var sections = new List<WingSection>();
            foreach (var part in wingDefinition.WingPartDefinitions ?? new WingPartDefinition[0])
            {
                for (int i = 0; i < part.InnerSectionCount; i++)
                {
                    double ratio = (i + 0.5) / part.InnerSectionCount;
                    double length = (part.End - part.Start) * wingDefinition.Span / part.InnerSectionCount;
                    double twist = part.RootTwist + (part.TipTwist - part.RootTwist) * ratio;
                    var parameters = new PartLiftParameters { ConstantCoefficient = (float)wingDefinition.DragCoeficient };
                    var section = new WingSection(wingDefinition.LocalPositionInMeters + span * (float)(part.Start + (part.End - part.Start) * ratio), part.ControlSurface, parameters, parameters, aircraft, this)
                    {
                        Index = sections.Count,
                        ParentPartDefinition = part,
                        SectionRatioFromRoot = ratio,
                        SectionLength = length,
                        Surface = (float)(part.Chord * length),
                        WingArea = (float)wingDefinition.Area,
                        // Both sides of a wing, or a fin and its mirror in the fuselage, make its
                        // span: twice its own squared over twice its own area.
                        AspectRatio = (float)(2 * wingDefinition.Span * wingDefinition.Span / wingDefinition.Area),
                        Twist = twist,
                        Thickness = part.RootThickness + (part.TipThickness - part.RootThickness) * ratio,
                        Camber = part.RootCamber + (part.TipCamber - part.RootCamber) * ratio,
                        FlapDragCoeficient = part.FlapDragCoeficient,
                        InverseControls = part.InverseControls,
                        ControlSurfaceType = part.ControlSurface,
                        ControlSurface = aircraft.ControlSurfaceManager.GetControlSurface(part.ControlSurface),
                        LocalMatrix = Matrix.Identity,
                        LocalMatrixTranspose = Matrix.Transpose(Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateRotationX(MathHelper.ToRadians((float)twist)) * rotation),
                        Enabled = true
                    };
                    sections.Add(section);
                }
            }
            wingSections = sections.ToArray();
            UpdateAirfoil();
        }

        public void RecreateSubdivisions()
        {
            CreateSubdivisions(_wingDefinition);
        }

        public void CreateSubdivisions()
        {
            CreateSubdivisions(_wingDefinition);
        }

        /// <summary>
        /// Each section finds its airflow, angle of attack and drag; its airfoil then gives its
        /// lift and its whole drag, which add up to the wing's.
        /// </summary>
        public void Update(float dt, ref Matrix inverseAircraftTransformation, ref Vector3 wind)
        {
            this.dt = dt;
            TotalLift = 0;
            TotalDrag = 0;
            if (!enabled)
                return;
            foreach (var section in wingSections)
            {
                section.UpdateSection(ref inverseAircraftTransformation, ref wind);
                Vector3 velocity = section.SectionLocalVelocityVector;
                section.LocalVelocity = new Vector2(velocity.Y, velocity.Z).Length();
                IAirfoil airfoil = section.Airfoil;
                airfoil.AngleOfAttack = section.AngleOfAttack;
                airfoil.FlapAngle = section.AileronAngle;
                airfoil.Velocity = section.LocalVelocity;
                airfoil.ParasiticDrag = section.CurrentDragForce;
                airfoil.UpdateLift();
                airfoil.UpdateDrag();
                section.LiftParameters.LiftForce = (float)airfoil.LiftForce;
                TotalLift += airfoil.LiftForce;
                TotalDrag += airfoil.DragForce;
            }
        }

        /// <summary>
        /// Each section's lift, across its airflow in its up and forward plane, and its drag,
        /// against its airflow, go into the aircraft's body where the section is, over the last
        /// update's time step. Drag is left out while all drag is off.
        /// </summary>
        internal void ApplyForces()
        {
            if (!enabled)
                return;
            foreach (var section in wingSections)
            {
                section.ApplyForces();
                Vector3 velocity = section.SectionLocalVelocityVector;
                if (!section.Enabled || section.LocalVelocity <= 0)
                    continue;
                Vector3 lift = new Vector3(0, velocity.Z, -velocity.Y) / section.LocalVelocity * (float)section.Airfoil.LiftForce;
                Vector3 drag = aircraft.DisableAllDrag ? Vector3.Zero : -Vector3.Normalize(velocity) * (float)section.Airfoil.DragForce;
                Vector3 impulse = Vector3.TransformNormal(lift + drag, Matrix.Transpose(section.LocalMatrixTranspose)) * dt, position = section.Position;
                aircraft.AircraftPhysics.AddLocalForceAtLocalPosition(ref impulse, ref position);
            }
        }

        /// <summary>
        /// Only the sections are released; the aircraft reference and the definition are left as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            DestroySubdvisions();
        }
    }

}
