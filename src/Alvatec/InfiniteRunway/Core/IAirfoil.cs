using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Interface representing an airfoil.
    /// An airfoil is really nothing more than a 3D object representing a wing.
    /// </summary>
    public interface IAirfoil
    {
        WingSection ParentSection { get; set; }

        double Area { get; set; }             // Area of the wing
        double Thickness { get; set; }        // Percentage t/c
        double Camber { get; set; }           // Percentage of the wing chord
        /// <summary>
        /// For example, a span of 10 and an area of 20 give an aspect ratio of 5.
        /// </summary>
        double AspectRatio { get; set; }      // Wing span squared / wing area
        double FlapAngle { get; set; }        // flap angle in degrees
        double AngleOfAttack { get; set; }    // angle of attack in degrees
        double Velocity { get; set; }         // local velocity of the airfoil.

        // Lifting characteristics
        double LiftCoeficient { get; }      // lift coefficient based on the angle of attack and flap angle
        double LiftForce { get; }          // total lift of the airfoil

        // Drag characteristics
        double DragForce { get; }           // total drag force
        /// <summary>
        /// StallProximity is a float, unlike the double results. Storing a double in it needs an
        /// explicit cast.
        /// </summary>
        float StallProximity { get; }       // percentage of how close the plane is to stalling

        bool UpdateStallData { get; set; }

        /// <summary>
        /// Set the inputs above first. LiftForce, DragForce and StallProximity have no setters and
        /// hold the results of the last update.
        /// </summary>
        void UpdateLift();                  // calculates the lift coefficient, lift force, and stall/zero angles
        void UpdateDrag();                  // updates all drag components

        double LiftInducedDrag { get; set; }              // lift induced drag of the airfoil
        double WingParasiticDrag { get; set; }            // wing parasitic drag of the airfoil
        double FlapParasiticDrag { get; set; }            // drag of the flaps
        double ParasiticDrag { get; set; }                // total parasitic drag
        double WaveDrag { get; set; }                     // wave drag of the airfoil

        int StallSectionIndex { get; set; }

        double GroundEffectLiftMultiplier { get; set; }
        double GroundEffectAboveGroundRatio { get; set; }
    }
}
