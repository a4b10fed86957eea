/*
 * Gives the section's partial hooks their bodies: plotting its lift and drag coefficients into the
 * wing data panel's curves, scaling lift and drag biases by how close the aircraft is to its Mach
 * and structure limits, and applying downwash below a transonic threshold.
 */
using System;

using Alvatec.Framework;

using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// What a section takes from the aircraft's aerodynamic state (its Mach and structure limits,
    /// transonic downwash) and the wing data panel's curves.
    /// </summary>
    public partial class WingSection
    {
        partial void AddCurvePoints(float fRefAoADeg)
        {
            if (parentWing.RenderWingData && (aircraft.AircraftInformationPanelVisible != eAircraftInformationPanelVisible.OFF))
            {
                interfaceLiftCurve.AddPoint((float)Math.Round(fRefAoADeg, 2), GetLiftCoefficient(_LiftParameters));
                interfaceDragCurve.AddPoint((float)Math.Round(fRefAoADeg, 2), GetDragCoefficient(_DragParameters));
                interfaceSideDragCurve.AddPoint((float)Math.Round(SlipAngle, 2), GetDragCoefficient(_DragParameters));
            }
        }

        partial void LimitBias(ref float LiftBias, ref float DragBias)
        {
            // Each limit adds LIFT_BIAS times one minus its proportion, so both proportions at 1
            // leave a bias of exactly 1.
            LiftBias = 1f + LIFT_BIAS * ((1f - aircraft.AircraftMACHLimitConicProportion) + (1f - aircraft.AircraftStructureLimitScaledCoefficient));
            DragBias = 1f + DRAG_BIAS * ((1f - aircraft.AircraftMACHLimitConicProportion) + (1f - aircraft.AircraftStructureLimitScaledCoefficient));
        }

        partial void ComputeDownwash(PartLiftParameters tparameters)
        {
            // Spoilers and brakes never add downwash; other sections add it only below 90% of the
            // transonicity limit and while there is external downwash flow.
            if (_Section != eSections.SPOILER && _Section != eSections.BRAKE &&
                parentWing.Aircraft.AerodynamicState.Transonicity < parentWing.Aircraft.Configuration.TransonicityLimit * 0.9f &&
                parentWing.Aircraft.AerodynamicFlowState[eAirflowLayer.ExternalDownwash] != eAirflowState.None)
                Downwash(tparameters.LiftForce);
        }
    }
}
