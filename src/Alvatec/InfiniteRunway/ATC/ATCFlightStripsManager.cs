/*
 * Holds every known flight strip in a static concurrent dictionary keyed by entity ID and keeps it
 * current from two sources. Setting World subscribes to that world's strip-update event, whose
 * handler merges each received strip into the local one and creates the local strip when needed;
 * UpdateStrip merges the state carried by a single message. RequestFlightStripUpdate asks for one
 * entity's strip. Both merge paths write state through ATCFlightStrip.SetState, so each change
 * raises that strip's Updated event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    public static class ATCFlightStripsManager
    {
        /// <summary>
        /// The dictionary exists before any member runs, so lookups start against an empty
        /// collection.
        /// </summary>
        static ATCFlightStripsManager()
        {
            FlightStrips = new ConcurrentDictionary<Guid, ATCFlightStrip>();
        }

        private static NetworkedATCWorld world;
        /// <summary>
        /// Unsubscribes from the previous world before switching, so replacing or clearing World
        /// leaves no handler on an old world and never attaches it twice.
        /// </summary>
        public static NetworkedATCWorld World
        {
            get
            {
                return world;
            }
            set
            {
                if (world!=null)
                {
                    world.FlightStripsUpdateReceived -= new EventHandler < FlightStripsUpdateReceivedEventArgs>(world_FlightStripsUpdateReceived);
                }
                world = value;
                if (world != null)
                {
                    world.FlightStripsUpdateReceived += new EventHandler<FlightStripsUpdateReceivedEventArgs>(world_FlightStripsUpdateReceived);
                }
                
            }
        }

        

        public static ConcurrentDictionary<Guid, ATCFlightStrip> FlightStrips { get; set; }

        /// <summary>
        /// For each received strip, finds or creates the local strip, decides whether the flight
        /// plan is new, then copies frequencies, state entries and last messages. A null strip list
        /// is ignored.
        /// </summary>
        private static void world_FlightStripsUpdateReceived(object sender, FlightStripsUpdateReceivedEventArgs e)
        {
            if (e.FlightStrips != null)
            {
                foreach (var flightStrip in e.FlightStrips)
                {
                    //get the flight strip for the client that is waiting for it.
                    var fs = GetFlightStrip(flightStrip.EntityID);

                    //if we can't find it, try to create it.
                    if (fs == null)
                    {
                        fs = CreateFlightStrip(flightStrip.EntityID);
                    }
                    if (fs != null)
                    {
                        //determine if the flightplan has changed.
                        bool newFlightPlan = false;

                        // The plan counts as new when either plan or either waypoint list is null,
                        // when the waypoint counts or names differ, when the received items are
                        // null, or when both item lists have the same length and any altitude
                        // differs. Equal waypoints with item lists of different lengths, or with
                        // no local items, do not count as new.
                        if (fs.FlightPlan != null
                         && flightStrip.FlightPlan != null)
                        {
                            if (fs.FlightPlan.Waypoints != null
                            && flightStrip.FlightPlan.Waypoints != null)
                            {
                                if (fs.FlightPlan.Waypoints.Length != flightStrip.FlightPlan.Waypoints.Length)
                                {
                                    newFlightPlan = true;
                                }
                                else
                                {
                                    for (int i = 0; i < fs.FlightPlan.Waypoints.Length; i++)
                                    {
                                        // String.Compare is case-sensitive here, so a waypoint
                                        // that differs only in case makes the plan new.
                                        if (String.Compare(fs.FlightPlan.Waypoints[i], flightStrip.FlightPlan.Waypoints[i]) != 0)
                                        {
                                            newFlightPlan = true;
                                            break;
                                        }
                                    }


                                    //no items received, treat it as a new flightplan.
                                    if (flightStrip.FlightPlan.FlightPlanItems == null)
                                    {
                                        newFlightPlan = true;
                                    }
                                    //same items, check altitudes.
                                    else if (fs.FlightPlan.FlightPlanItems != null && fs.FlightPlan.FlightPlanItems.Length == flightStrip.FlightPlan.FlightPlanItems.Length)
                                    {
                                        // For example, waypoints A,B against A,B with altitudes
                                        // 3000,5000 against 3000,6000 stops at index 1 and marks
                                        // the plan new.
                                        for (int i = 0; i < fs.FlightPlan.FlightPlanItems.Length; i++)
                                        {
                                            if (fs.FlightPlan.FlightPlanItems[i].Altitude != flightStrip.FlightPlan.FlightPlanItems[i].Altitude)
                                            {
                                                newFlightPlan = true;
                                                break;
                                            }
                                        }  
                                    }
                                }
                            }
                            else
                            {
                                newFlightPlan = true;
                            }
                        }
                        else
                        {
                            newFlightPlan = true;
                        }

                            if (flightStrip.FlightPlan != null && flightStrip.FlightPlan.Waypoints != null)
                            {
                                // A new plan with no items gets one item per waypoint, carrying
                                // only its name, written into the received object before that
                                // object is stored.
                                if (newFlightPlan && (flightStrip.FlightPlan.FlightPlanItems == null || flightStrip.FlightPlan.FlightPlanItems.Length == 0))
                                {
                                    List<FlightPlanItem> items = new List<FlightPlanItem>();
                                    foreach (var waypoint in flightStrip.FlightPlan.Waypoints)
                                    {
                                        items.Add(new FlightPlanItem { Name = waypoint });

                                    }
                                    flightStrip.FlightPlan.FlightPlanItems = items.ToArray();
                                    newFlightPlan = true;
                                }
                            }

                        

                        //it's a new flightplan	
                        if(newFlightPlan)
                        {
                            // LastFlightPlanReceived is taken in UTC and moves only when the plan
                            // is new.
                            fs.LastFlightPlanReceived = DateTime.UtcNow;
                            fs.FlightPlan = flightStrip.FlightPlan;
                        }

                        //copy over the most recent frequency information.
                        if (flightStrip.TunedFrequencies != null)
                        {
                            // A null frequency list keeps the previously stored frequencies.
                            fs.TunedFrequencies = flightStrip.TunedFrequencies;
                        }

                        //update the assignments.
                        foreach (var assignment in flightStrip.State)
                        {
                            fs.SetState(assignment.Key, assignment.Value);
                        }

                        //find and update the last message if it is present.
                        fs.LastMessages = flightStrip.LastMessages;

                    }
                }
            }
        }
        

        /// <summary>
        /// Sends a request for one ID through the given world, which need not be the World
        /// property; the method does not wait for an answer.
        /// </summary>
        public static void RequestFlightStripUpdate(NetworkedATCWorld world, Guid entityID)
        {
            var flightStripRequest = new FlightStripsInfoRequest();
            flightStripRequest.IDs = new Guid[] { entityID };

            world.SendPacketAsync(flightStripRequest);
        }

        /// <summary>
        /// Returns null when no strip exists for the ID.
        /// </summary>
        public static ATCFlightStrip GetFlightStrip(Guid id)
        {
            ATCFlightStrip strip = null;
            FlightStrips.TryGetValue(id, out strip);

            return strip;
        }

        /// <summary>
        /// Deleting an absent ID does nothing.
        /// </summary>
        public static void DeleteFlightStrip(Guid id)
        {
            if (FlightStrips.ContainsKey(id))
            {
                ATCFlightStrip strip = null;
                FlightStrips.TryRemove(id, out strip);
            }
        }

        /// <summary>
        /// Returns the existing strip when there is one; otherwise stores and returns a new strip
        /// whose EntityID is the given ID.
        /// </summary>
        public static ATCFlightStrip CreateFlightStrip(Guid id)
        {
            ATCFlightStrip fs=null;
            if (!FlightStrips.TryGetValue(id, out fs))
            {
                fs = new ATCFlightStrip();
                fs.EntityID = id;
                FlightStrips[id] = fs;
            }     

            return fs;
        }

        /// <summary>
        /// Updates the strip. If it's relevant to us return true.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public static bool UpdateStrip(MessageBase message, Guid entityID)
        {
            bool newInfo = false;
            var strip = GetFlightStrip(entityID);
            // Keeps only the ten most recent messages: adding an eleventh makes the count 11, so
            // index 0, the oldest, is removed.
            if (strip!=null && strip.LastMessagesList != null)
            {
                lock (strip.LastMessagesList)
                {
                    strip.LastMessagesList.Add(message);

                    while (strip.LastMessagesList.Count > 10)
                    {
                        strip.LastMessagesList.RemoveAt(0);
                    }
                }
                
            }
            // State merging runs only when the strip exists and the message carries state;
            // otherwise the method returns false.
            if (message.State != null && strip!=null)
            {
                foreach (var stateItem in message.State)
                {
                    // Key 0 is EntityState.None and is skipped.
                    if (stateItem.Key != 0)
                    {
                        string currentValue=string.Empty;
                        // newInfo turns true only when the key was already present with a
                        // different value; a key new to the strip is stored but does not count.
                        // For example, Hold stored as '1' and received as '1' adds nothing, while
                        // a stored heading replaced by a different one returns true.
                        if (strip.State.TryGetValue(stateItem.Key, out currentValue))
                        {
                            if (String.Compare(currentValue, stateItem.Value) != 0)
                            {
                                newInfo = true;
                            }
                        }
                        strip.SetState(stateItem.Key, stateItem.Value);
                    }
                }


                //is this message responsible for holding an aircraft?
                bool aircraftShouldHold = strip.State.ContainsKey(EntityState.Hold);

                //check if this message should cause it to hold.
                if (message is ApproachHoldRequest || message is AircraftHoldResponse)
                {
                    aircraftShouldHold = true;
                }

                else if (message is ApproachVectoringRequest)
                {
                    // A vectoring request clears hold only if one of its selected options belongs
                    // to the AssignedHeading group.
                    for (int j = 0; j < message.SelectedOptions.Count; j++)
                    {
                        if (message.SelectedOptions[j].MessageGroup == EntityState.AssignedHeading)
                        {
                            aircraftShouldHold = false;
                        }
                    }
                }

                // Hold is stored as '1' when kept and removed otherwise, so the presence of the
                // key alone marks a holding aircraft.
                if (aircraftShouldHold)
                {
                    strip.SetState(EntityState.Hold, "1");
                }
                else if (strip.State.ContainsKey(EntityState.Hold))
                {
                    strip.RemoveState(EntityState.Hold);
                }
                
                // Runs last so the message-specific update sees the merged state and the Hold
                // flag.
                message.UpdateFlightStrip(strip);
            }

            return newInfo;
        }
    }
}
