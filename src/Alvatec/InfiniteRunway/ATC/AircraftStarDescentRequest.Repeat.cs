/*
 * Builds the reply menu for a STAR descent request from the controlling facility's selected flight
 * plan. UpdateMessageOptions resolves the facility from ToFacilityID through the shared simulation
 * world, then branches on ProcedureType. STAR offers the flight plan's arrival route and a
 * free-entry field, ArrivalTransition offers an ALL choice, and AirportSTAR offers sibling
 * procedures tagged with the facility code. For a known facility, the ACKNOWLEDGE and CLARIFY
 * choices close the menu. ProcedureType must be set before options are built, because it alone
 * selects the branch.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
    [ProtoContract()]
    public class AircraftStarDescentRequest : ATCMessage
    {

        [ProtoMember(1)]
        public string ProcedureName { set; private get; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { set; private get; }

        public AircraftStarDescentRequest()
            : base()
        {
        }
        // Replaces Options with a fresh list on each call, so repeated calls do not accumulate
        // entries; if the facility lookup returns null, the list stays empty.
        public override void UpdateMessageOptions()
        {
            Options = new List<MessageOption>();

            ATCFacilityDefinition facility = SimulationWorld.SharedWorld.GetActiveATCFacility(ToFacilityID);
            if (facility != null)
            {
                // With no selected flight plan item, no procedure-specific options are added, but
                // the two closing choices still are.
                if (facility.SelectedFlightPlanItem != null)
                {
                    // ProcedureType values other than these three cases add nothing here.
                    switch (ProcedureType)
                    {
                        case ATCProcedureType.STAR:
                            {
                                // Searches procedures within radius 200 of the facility's
                                // location; each type is compared as text against the enum name,
                                // ordinal and case-sensitive.
                                foreach (var procedure in SimulationWorld.SharedWorld.GetProceduresIn(facility.AtcLocation.ToCoordinate(), 200))
                                {
                                    if (String.CompareOrdinal(procedure.ProcedureType, ATCProcedureType.STAR.ToString()) == 0)
                                    {
                                        // Offers only plain STARs with no additional types, and
                                        // only the one whose name exactly matches the flight
                                        // plan's ArrivalSTAR; for example, ArrivalSTAR "ABC1"
                                        // yields the option "ABC1 (in Your Flight Plan)" with
                                        // value "ABC1".
                                        if (procedure.AdditionalTypes == null)
                                        {
                                            if (String.CompareOrdinal(facility.SelectedFlightPlanItem.ArrivalSTAR, procedure.ProcedureName) == 0)
                                            {
                                                Options.Add(new MessageOption(String.Format("{0} (in Your Flight Plan)", procedure.ProcedureName), procedure.ProcedureName));
                                            }
                                        }
                                    }
                                }

                                // A separate lookup by arrival airport and STAR name, independent
                                // of the radius search, so the Description entry can appear even
                                // when the STAR was not found nearby.
                                ATCProcedureDefinition procDefinition = SimulationWorld.SharedWorld.GetProcedure(facility.SelectedFlightPlanItem.ArrivalAirport, ATCProcedureType.STAR.ToString(), facility.SelectedFlightPlanItem.ArrivalSTAR);

                                if (procDefinition != null)
                                {
                                    Options.Add(new MessageOption("Description", procDefinition.ProcedureName));
                                }

                                // Named option keyed ADHOCVALUE with placeholder "_VALUE_"; the
                                // STAR branch always appends it, whether or not anything matched
                                // above.
                                Options.Add(new NamedMessageOption("Enter star name if not there:", "_VALUE_", "ADHOCVALUE"));

                                break;
                            }
                        case ATCProcedureType.ArrivalTransition:
                            {
                                // Needs the flight plan's STAR definition; that definition's
                                // AdditionalTypes, not the nearby procedures, decide whether ALL
                                // is offered.
                                ATCProcedureDefinition procedureDefinition = SimulationWorld.SharedWorld.GetProcedure(facility.SelectedFlightPlanItem.ArrivalAirport, ATCProcedureType.STAR.ToString(), facility.SelectedFlightPlanItem.ArrivalSTAR);
                                if (procedureDefinition != null)
                                {
                                    // The nearby ArrivalTransition procedures only gate the inner
                                    // loop, so the ALL option is added once for each pairing of
                                    // such a procedure with a matching additional type.
                                    foreach (var procedure in SimulationWorld.SharedWorld.GetProceduresIn(facility.AtcLocation.ToCoordinate(), 200))
                                    {
                                        if (String.CompareOrdinal(procedure.ProcedureType, ATCProcedureType.ArrivalTransition.ToString()) == 0)
                                        {
                                            if (procedureDefinition.AdditionalTypes != null)
                                            {
                                                foreach (var additionalType in procedureDefinition.AdditionalTypes)
                                                {
                                                    if (additionalType.ProcedureType == ATCProcedureType.ArrivalTransition)
                                                    {
                                                        // StartsWith with a plain string is
                                                        // culture-sensitive, and any name beginning with
                                                        // ALL, such as "ALL.X", produces the same fixed ALL
                                                        // option.
                                                        if (additionalType.ProcedureName.StartsWith("ALL"))
                                                        {
                                                            Options.Add(new MessageOption("ALL", "ALL"));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case ATCProcedureType.AirportSTAR:
                            {
                                // Uses the same flight-plan STAR lookup as the transition branch;
                                // the sibling entries of type AirportSTAR are then filtered by the
                                // facility code.
                                ATCProcedureDefinition procedureDefinition = SimulationWorld.SharedWorld.GetProcedure(facility.SelectedFlightPlanItem.ArrivalAirport, ATCProcedureType.STAR.ToString(), facility.SelectedFlightPlanItem.ArrivalSTAR);
                                if (procedureDefinition != null)
                                {
                                    if (procedureDefinition.AdditionalTypes != null)
                                    {
                                        foreach (var siblingProcedure in procedureDefinition.AdditionalTypes)
                                        {
                                            if (siblingProcedure.ProcedureType == ATCProcedureType.AirportSTAR)
                                            {
                                                // Contains is only a prefilter. The split below
                                                // requires exactly three dot-separated parts with
                                                // the facility code in the middle, so with code
                                                // "XYZ" the name "A.XYZ.B" is offered, but "XYZ.A.B"
                                                // and "A.XYZ" are not.
                                                if (siblingProcedure.ProcedureName.Contains(facility.Code))
                                                {
                                                    string[] prcArray = siblingProcedure.ProcedureName.Split('.');
                                                    if (prcArray.Length == 3)
                                                    {
                                                        if (String.CompareOrdinal(prcArray[1], facility.Code) == 0)
                                                        {
                                                            Options.Add(new MessageOption(siblingProcedure.ProcedureName, siblingProcedure.ProcedureName));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }

                // Appended for every known facility after any branch options, so these two always
                // end the menu.
                Options.Add(new MessageOption("Stay on assigned STAR.", "ACKNOWLEDGE"));
                Options.Add(new MessageOption("Do Not Understand.", "CLARIFY"));

            }
        }

        // Empty, with no call to base.Sending, so no send-time work runs for this request.
        public override void Sending()
        {
        }

    }
}
