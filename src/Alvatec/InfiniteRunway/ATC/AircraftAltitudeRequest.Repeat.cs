/*
 * Builds the list of selectable replies for an altitude request. UpdateMessageOptions looks up the
 * active facility for ToFacilityID, reads that facility's selected flight plan and aircraft, and
 * fills Options with descent choices when Climb is Descent and climb choices otherwise.
 * Route-based options come first, then options that depend on the facility and its parent
 * facilities, then fixed maintain instructions, so the list order follows the order of the Add
 * calls. Climb is the only member of this class given a protobuf field number, and Sending does
 * nothing.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
    [ProtoContract()]
    public class AircraftAltitudeRequest : ATCMessage
	{
        // Field number 1 identifies Climb in serialized data, so changing it stops existing
        // messages from carrying their climb value; the getter is private, so only this class
        // reads it.
        [ProtoMember(1)]
        public AltitudeChange Climb { set; private get; }

        public AircraftAltitudeRequest()
            : base()
        {
        }

        // With no active facility, Options is left unchanged.
        public override void UpdateMessageOptions()
        {
            // A new list is made on every call, so options from an earlier call never carry over,
            // and nothing reaches Options until the list is complete.
            List<MessageOption> options = new List<MessageOption>();

            // The facility supplies the selected flight plan and aircraft that every later branch
            // reads; none of that comes from this message itself.
            ATCFacilityDefinition facility = SimulationWorld.SharedWorld.GetActiveATCFacility(ToFacilityID);
            if (facility != null)
            {
                // fpl may be null; the later branches guard it.
                FlightPlanItem fpl = facility.SelectedFlightPlanItem;

                // Descent builds one option set; every other value of Climb builds the climb set.
                if (Climb == AltitudeChange.Descent)
                {
                    // sometime altitude etc are not filled in for all entities.
                    // avoid crash.
                    if (facility != null)
                    {
                        // With no flight plan the route options are skipped, but the approach,
                        // assigned-altitude, termination and maintain options below are still
                        // added, so a descent list is never empty once a facility is found.
                        if (fpl != null)
                        {
                            // When the aircraft is inbound to this facility, descent goes toward
                            // the 10 mile fix.
                            if (fpl.Destination == facility.Code)
                            {
                                // Inbound with a selected aircraft gives a radio option plus the
                                // fix option; with no selected aircraft only a plain Descending
                                // option is offered.
                                if (facility.SelectedAircraft != null)
                                {
                                    options.Add(new RadioButtonsMessageOption("lower altitude", "N_AND_DOWN", 1));
                                    // The fix name is "TENTOTHRES " plus the facility code, for
                                    // example "TENTOTHRES KXYZ".
                                    options.Add(new MessageOption("10 miles from threshold", "FIX", this.ToEntityType, new string[][] { new String[] { "FIXNAME", "TENTOTHRES " + facility.Code } }));
                                }
                                else
                                {
                                    options.Add(new MessageOption("Descending", "N_AND_DOWN"));
                                }
                            }
                            else
                            {
                                // The route's lower altitude is read here but only compared when
                                // an aircraft is selected.
                                double lowAltitude = fpl.RouteLowerAltitude;

                                if (facility.SelectedAircraft != null)
                                {
                                    // AdsbReply must be present, because its altitude is read
                                    // unchecked.
                                    double currentAltitude = facility.SelectedAircraft.AdsbReply.Altitude;

                                    // Only one of expedite, restriction or route minimum is
                                    // offered, in that order of priority.
                                    bool activeSet = false;

                                    // NaN marks an unset restriction.
                                    if (!Double.IsNaN(facility.SelectedAircraft.AltitudeExpediteRestriction))
                                    {
                                        // A restriction at or below the current altitude is
                                        // offered as a descent.
                                        if (facility.SelectedAircraft.AltitudeExpediteRestriction <= currentAltitude)
                                        {
                                            // The text keeps a {0} slot and its _VALUE_ entry
                                            // holds the words Assigned Altitude rather than a
                                            // number, unlike the route option below, which stores
                                            // a formatted altitude.
                                            RadioButtonsMessageOption expedite = new RadioButtonsMessageOption("Expediting to {0}", "EXPEDITE_N_AND_DOWN", 1);
                                            expedite.RemainingValues.Add("_VALUE_", "Assigned Altitude");
                                            options.Add(expedite);
                                            activeSet = true;
                                        }
                                    }

                                    // Worked case: at 8000 with an expedite restriction of 9000
                                    // and a restriction of 6000, the expedite test fails because
                                    // 9000 is above 8000, so the restriction option is offered
                                    // here and the route minimum is then skipped.
                                    if (activeSet == false)
                                    {
                                        if (!Double.IsNaN(facility.SelectedAircraft.AltitudeRestriction))
                                        {
                                            if (facility.SelectedAircraft.AltitudeRestriction <= currentAltitude)
                                            {
                                                RadioButtonsMessageOption restrictions = new RadioButtonsMessageOption("Comply with restriction {0}", "COMPLY_RESTRICTION_N_AND_DOWN", 1);
                                                restrictions.RemainingValues.Add("_VALUE_", "Assigned Altitude");
                                                options.Add(restrictions);
                                                activeSet = true;
                                            }
                                        }
                                    }

                                    if (activeSet == false)
                                    {
                                        // A route minimum at or below the current altitude is
                                        // offered; for example, an MEA of 5000.4 shows as "5000".
                                        if (lowAltitude <= currentAltitude)
                                        {
                                            RadioButtonsMessageOption lower = new RadioButtonsMessageOption("MEA along route is {0}", "CLEARED_N_AND_DOWN_ROUTE", 1);
                                            lower.RemainingValues.Add("_VALUE_", lowAltitude.ToString("0"));
                                            options.Add(lower);
                                            activeSet = true;
                                        }
                                    }
                                }
                            }
                        }

                        // This runs even when fpl is null, because it depends only on the selected
                        // aircraft.
                        if (facility.SelectedAircraft != null)
                        {
                            // Only approach requests made to this message's sender are offered.
                            foreach (var approach in facility.SelectedAircraft.AtcApproachRequests)
                            {
                                // Requests addressed to any other facility are skipped, so each
                                // offered option carries the ApproachID and ToFacilityID of a
                                // request made to this sender.
                                if (approach.ToFacilityID == this.FromEntityID)
                                {
                                    options.Add(new RadioButtonsMessageOption("Due to sequence, reduce due to approach {0}.", "__APPROACH__", 1, "ApproachID", approach.ApproachID, "ToFacilityID", approach.ToFacilityID));
                                }
                            }
                        }

                        // From here on, options are added on every descent call regardless of
                        // flight plan, starting with a free-entry assigned altitude.
                        options.Add(new NamedMessageOption("Assigned altitude:", "_VALUE_", "ASSIGNED_ALTITUDE"));

                        // This works out which facility the terminating frequency names.
                        ATCFacilityDefinition parentDefinition = null;

                        // With a selected aircraft the named facility comes from the aircraft's
                        // current controller: its parent is used when that parent exists and is an
                        // Approach, Center or Departure, otherwise the controller itself. If the
                        // handler, controller or controller definition cannot be found,
                        // parentDefinition stays null and the generic parent wording is used.
                        if (facility.SelectedAircraft != null)
                        {
                            AircraftHandler handler = SimulationWorld.SharedWorld.GetAircraftHandler(facility.SelectedAircraft.ID);
                            if (handler != null)
                            {
                                if (handler.CurrentControllerDefinition != null)
                                {
                                    ATCFacilityDefinition controlling = SimulationWorld.SharedWorld.GetFacilityDefinition(handler.CurrentControllerDefinition.Code);
                                    if (controlling != null)
                                    {
                                        // A facility with no parent falls back to the controlling
                                        // facility itself.
                                        if (controlling.ParentFacilityId != Guid.Empty)
                                        {
                                            parentDefinition = SimulationWorld.SharedWorld.GetFacilityDefinition(controlling.ParentFacilityId);

                                            // The grandparent is looked up only when the parent
                                            // was found, and it is consulted below only if it is
                                            // non-null and a flight plan exists.
                                            ATCFacilityDefinition parentParent = parentDefinition != null ? SimulationWorld.SharedWorld.GetFacilityDefinition(parentDefinition.ParentFacilityId) : null;


                                            if (parentDefinition == null)
                                            {
                                                parentDefinition = controlling;
                                            }
                                            else if (parentDefinition.Type != ATCEntityType.Approach && parentDefinition.Type != ATCEntityType.Center && parentDefinition.Type != ATCEntityType.Departure)
                                            {
                                                parentDefinition = controlling;
                                            }
                                            else if (parentParent != null && fpl != null)
                                            {
                                                // Under a Center, a Departure serving the flight's
                                                // departure, or an Approach serving its destination,
                                                // falls back to the controller.
                                                if (parentParent.Type == ATCEntityType.Center)
                                                {
                                                    // Worked case: the controller is a Tower whose
                                                    // parent is an Approach under a Center with code
                                                    // XYZ; when the flight plan destination is XYZ,
                                                    // parentDefinition becomes the Tower and the Tower
                                                    // wording below is chosen. The comparison is
                                                    // ordinal, so case must match exactly.
                                                    switch (parentDefinition.Type)
                                                    {
                                                        case ATCEntityType.Departure:
                                                            {
                                                                if (String.CompareOrdinal(fpl.Departure, parentParent.Code) == 0)
                                                                {
                                                                    parentDefinition = controlling;
                                                                }
                                                                break;
                                                            }
                                                        case ATCEntityType.Approach:
                                                            {
                                                                if (String.CompareOrdinal(fpl.Destination, parentParent.Code) == 0)
                                                                {
                                                                    parentDefinition = controlling;
                                                                }
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A controller with no parent id names itself.
                                            parentDefinition = controlling;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            // Without a selected aircraft the facility's own parent is used with
                            // no type check, and parentDefinition stays null when there is no
                            // parent id or the lookup fails.
                            if (facility.ParentFacilityId != Guid.Empty)
                            {
                                parentDefinition = SimulationWorld.SharedWorld.GetFacilityDefinition(facility.ParentFacilityId);
                            }
                        }

                        if (parentDefinition != null)
                        {
                            // A Tower gets fixed wording that names the departure frequency and
                            // omits the maintain clause.
                            if (parentDefinition.Type == ATCEntityType.Tower)
                            {
                                options.Add(new NamedMessageOption("Direct departure with departure frequency, and radar service terminated.", "DIRECT_TERMINATION", "ASSIGNED_ALTITUDE"));
                            }
                            else
                            {
                                // The type name is lower-cased in the text, for example "center
                                // frequency".
                                options.Add(new NamedMessageOption("Direct departure with " + parentDefinition.Type.ToString().ToLower() + " frequency, and radar service terminated. Maintain assigned altitude till then.", "DIRECT_TERMINATION", "ASSIGNED_ALTITUDE"));
                            }
                        }
                        else
                        {
                            options.Add(new NamedMessageOption("Direct departure with parent frequency, and radar service terminated. Maintain assigned altitude till then.", "DIRECT_TERMINATION", "ASSIGNED_ALTITUDE"));
                        }

                        // These four maintain options close every descent list in this order; the
                        // first two are NamedMessageOption entries keyed by _VALUE_, the last two
                        // are plain options.
                        options.Add(new NamedMessageOption("Maintain at any altitude above", "_VALUE_", "MAINTAIN_ABOVE_AT_ANY"));
                        options.Add(new NamedMessageOption("Maintain current until", "_VALUE_", "MAINTAIN_CURRENT_EXPIDITE"));
                        options.Add(new MessageOption("Maintain at any time.", "MAINTAIN_CURRENT_REMOVE_ALL_HOLD_ALOFT"));
                        options.Add(new MessageOption("Maintain at 250 kts or above at any time", "ATC_IF"));

                        // Options is assigned only here on the descent path, so an exception while
                        // building leaves the previous list in place.
                        Options = options;
                    }
                }
                else
                {
                    // sometime altitude etc are not filled in for all entities.
                    // avoid crash.
                    if (facility != null)
                    {
                        // Unlike the descent path, every climb option, including the facility-type
                        // and maintain options, sits inside this flight plan check.
                        if (fpl != null)
                        {
                            // The climb path mirrors descent, but restrictions here are offered
                            // without an altitude comparison.
                            if (fpl.Destination == facility.Code)
                            {
                                if (facility.SelectedAircraft != null)
                                {
                                    options.Add(new RadioButtonsMessageOption("higher altitude", "N_AND_UP", 1));

                                    options.Add(new MessageOption("10 miles from threshold", "FIX", this.ToEntityType, new string[][] { new String[] { "FIXNAME", "TENTOTHRES " + facility.Code } }));
                                }
                                else
                                {
                                    // Without a selected aircraft, climbing is still a radio
                                    // option, whereas descent uses a plain option.
                                    options.Add(new RadioButtonsMessageOption("Climbing", "N_AND_UP", 1));
                                }
                            }
                            else
                            {
                                if (facility.SelectedAircraft != null)
                                {
                                    bool activeSet = false;

                                    // Expedite takes priority over the plain restriction; both use
                                    // the same Cleared {0} text and differ only in their option
                                    // code.
                                    if (!Double.IsNaN(facility.SelectedAircraft.AltitudeExpediteRestriction))
                                    {
                                        RadioButtonsMessageOption expedite = new RadioButtonsMessageOption("Cleared {0}", "CLEARED_EXPEDITE_N_AND_UP", 1);
                                        expedite.RemainingValues.Add("_VALUE_", "to Assigned Altitude");
                                        activeSet = true;
                                        options.Add(expedite);
                                    }

                                    if (activeSet == false)
                                    {
                                        if (!Double.IsNaN(facility.SelectedAircraft.AltitudeRestriction))
                                        {
                                            RadioButtonsMessageOption restrictions = new RadioButtonsMessageOption("Cleared {0}", "CLEARED_COMPLY_RESTRICTION_N_AND_UP", 1);
                                            restrictions.RemainingValues.Add("_VALUE_", "to Assigned Altitude");
                                            options.Add(restrictions);
                                            activeSet = true;
                                        }
                                    }

                                    // Reached only when neither restriction is set, that is, both
                                    // are NaN.
                                    if (activeSet == false)
                                    {
                                        // When the route ceiling reaches the aircraft's maximum,
                                        // the aircraft limit is offered; for example, 41000/100
                                        // gives "FL 410".
                                        if (fpl.RouteUpperAltitude >= facility.SelectedAircraft.MaxAltitude)
                                        {
                                            options.Add(new MessageOption("MCA along route is FL " + (facility.SelectedAircraft.MaxAltitude / 100.0).ToString("000"), "CLEARED_N_AND_UP_AIRCRAFT_CEILING"));
                                        }
                                        else
                                        {
                                            RadioButtonsMessageOption upper = new RadioButtonsMessageOption("Cleared {0}", "CLEARED_N_AND_UP_ROUTE", 1);
                                            // The raw double is concatenated, for example "MCA
                                            // 35000".
                                            upper.RemainingValues.Add("_VALUE_", "MCA " + fpl.RouteUpperAltitude);
                                            options.Add(upper);
                                        }
                                    }
                                }
                            }

                            // This check is always true here, because facility was tested above.
                            if (facility != null)
                            {
                                // The facility's own type adds one group: Tower gets five radar
                                // options, Approach one pilot-discretion option, and Clearance and
                                // Ground share one tower-frequency option.
                                switch (facility.Type)
                                {
                                    case ATCEntityType.Tower:
                                        {
                                            options.Add(new MessageOption("Radar and pilot initiated.", "RADAR_AND_HDNG_INSTRUCT_TO_DEPART"));
                                            options.Add(new MessageOption("Radar service and pilot initiated.", "RADAR_HDNG_INSTRUCT_TO_BE_TC"));
                                            options.Add(new MessageOption("Radar service and direct to a fix.", "RADAR_HDNG_DIRECT_PROC"));
                                            options.Add(new MessageOption("Radar vectors back in vicinity of airport.", "RADAR_AND_VECTORS_TO_RETURN"));
                                            options.Add(new MessageOption("Maintain VFR and radar service is terminated.", "RADAR_TERMINATION"));
                                            break;
                                        }
                                    case ATCEntityType.Approach:
                                        {
                                            options.Add(new MessageOption("Due to spacing, Descend at pilots descression.", "DESCEND_PILOT_DISCRETION"));
                                            break;
                                        }
                                    case ATCEntityType.Clearance:
                                    case ATCEntityType.Ground:
                                        {
                                            options.Add(new MessageOption("Climb with Tower frequency, radar service terminated.", "DIRECT_TERMINATION_TOWER"));
                                            break;
                                        }

                                    default:
                                        {
                                            // Positions that are not Tower, Approach, Clearance or
                                            // Ground get the inbound termination code.
                                            options.Add(new MessageOption("Climb with Tower frequency, radar service terminated.", "DIRECT_TERMINATION_INBOUND"));
                                            break;
                                        }
                                }
                            }

                            // These five options close every climb list; unlike descent, the
                            // altitude bound is below and the speed option says 250 kts or below.
                            options.Add(new NamedMessageOption("Assigned altitude:", "_VALUE_", "ASSIGNED_ALTITUDE"));
                            options.Add(new NamedMessageOption("Maintain at any altitude below", "_VALUE_", "MAINTAIN_BELOW_AT_ANY"));
                            options.Add(new NamedMessageOption("Maintain current until", "_VALUE_", "MAINTAIN_CURRENT_EXPIDITE"));
                            options.Add(new MessageOption("Maintain at any time.", "MAINTAIN_CURRENT_REMOVE_ALL_HOLD_ALOFT"));

                            options.Add(new MessageOption("Maintain at 250 kts or below at any time", "ATC_IF"));
                        }

                        // On the climb path, a null fpl still assigns an empty list.
                        Options = options;
                    }
                }
            }
        }

        // Nothing is done when the message is sent; all the work happens in UpdateMessageOptions.
        public override void Sending()
        {
        }
    }
}
