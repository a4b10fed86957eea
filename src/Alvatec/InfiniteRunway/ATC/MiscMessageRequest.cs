/*
 * Provides canned courtesy and warning phrases for aircraft and for ground, tower and approach
 * controllers, with subclasses registered for protobuf inheritance under tags 80001 to 80004.
 * UpdateMessageOptions fills the list itself only for the aircraft subclass.
 * AddATCSideMiscMessages builds the controller list into a caller-supplied list, gating entries by
 * ghosting rights, subclass, emitter type and admin status. After a choice, ToString and
 * GetShortcutName read the first selected option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received miscellaneous message request
    /// </summary>
    [ProtoContract]
    [ProtoInclude(80001, typeof(GroundMiscMessageRequest))]
    [ProtoInclude(80002, typeof(TowerMiscMessageRequest))]
    [ProtoInclude(80003, typeof(ApproachMiscMessageRequest))]
    [ProtoInclude(80004, typeof(AircraftMiscMessageRequest))]
    public class MiscMessageRequest : ATCMessage
    {
        public MiscMessageRequest()
        {
            // Message label
            this.Label = "Misc. Messages";
        }

        /// <summary>
        /// Updates message options
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // Is aircraft
            if (this is AircraftMiscMessageRequest)
            {
                // Misc. aircraft messages
                List<MessageOption> options = new List<MessageOption>()
                {
                     new MessageOption()
                    {
                        Label = "Thank you",
                        FullString = "Thank you",
                        ShortcutText = "Thank you"
                    },
                    new MessageOption()
                    {
                        Label = "Thank you, good day",
                        FullString = "Thank you, good day",
                        ShortcutText = "Thanks Good Day"
                    },
                    new MessageOption
                    {
                        Label = "You're welcome",
                        FullString = "You're welcome",
                        ShortcutText = "You're welcome"
                    },
                    new MessageOption()
                    {
                        Label = "I'm sorry",
                        FullString = "I'm sorry",
                        ShortcutText = "Sorry"
                    }

                };
                
                // Admin users get three extra announcements appended after the four courtesy
                // phrases, giving seven entries instead of four.
                if (ATCAviationDataManager.AviationDataManger.IsAdmin())
                {
                    options.Add(new MessageOption()
                    {
                        Label = "Testing is in progress.",
                        FullString = "Testing is in progress, please remain outside of this airspace. Thank you.",
                    });
                    options.Add(new MessageOption()
                    {
                        Label = "I'm testing something.",
                        FullString = "I'm testing something, I apologize for the disruption.",
                    });
                    options.Add(new MessageOption()
                    {
                        Label = "Thank you (enjoy flight)",
                        FullString = "Hi Everyone, Thank you for being RenleLix Pro Subscribers! Enjoy your flight!",
                    });
                }

                this.MessageOptions.AddRange(options);
            }
        }

        /// <summary>
        /// Appends to the given list rather than to MessageOptions, and the order of the Add calls
        /// is the list order. For example, a GroundMiscMessageRequest from a ground emitter,
        /// without ghosting rights and not admin, gets twelve entries: Duplicate messages, Stay on
        /// frequency, Please Expedite, Freq busy, Aircraft too large, Unable Divert, No Light
        /// Aircraft, Traffic Alert and the four courtesy phrases.
        /// </summary>
        protected void AddATCSideMiscMessages(List<MessageOption> options)
        {
            // Either hard or soft ghosting permission unlocks the three warning entries here and
            // the change-callsign entry further down.
            var isGhostingAvailable = ATCAviationDataManager.AviationDataManger.CanHardGhost || ATCAviationDataManager.AviationDataManger.CanSoftGhost;

            if (isGhostingAvailable)
            {
                options.Add(new MessageOption()
                {
                    Label = "Follow instructions (Simple)",
                    FullString = "Please follow instructions.",
                    ShortcutText = "Follow Instr. 1"
                });
                options.Add(new MessageOption()
                {
                    Label = "Follow instructions (Report)",
                    FullString = "Please follow instructions or you will be reported",
                    ShortcutText = "Follow Instr. 2"
                });
                options.Add(new MessageOption()
                {
                    Label = "Check User Guide",
                    FullString = "Please check the User Guide from the home screen for help using ATC instructions",
                    SynthetizableString = "Please check the User Guide from the home screen for help using ATC instructions",
                    ShortcutText = "Check Guide"
                });
            }
            options.Add(new MessageOption()
            {
                Label = "Duplicate messages",
                FullString = "avoid sending duplicate messages",
                ShortcutText = "Dupl. Msgs"
            });
            options.Add(new MessageOption()
            {
                Label = "Stay on frequency",
                FullString = "stay on my frequency",
                ShortcutText = "Stay on Freq."
            });

            // Only the ground and tower subclasses offer Expedite, and this entry sets no
            // FullString.
            if (this is GroundMiscMessageRequest || this is TowerMiscMessageRequest)
            {
                options.Add(new MessageOption()
                {
                    Label = "Please Expedite",
                    ShortcutText = "Expedite"
                });
            }

            options.Add(new MessageOption()
            {
                Label = "Freq busy be patient",
                FullString = "frequency is busy, please be patient",
                ShortcutText = "Be Patient"
            });

            if (isGhostingAvailable)
            {
                options.Add(new MessageOption()
                {
                    Label = "Change callsign",
                    FullString = "Please change callsign or you will be reported",
                    ShortcutText = "Change callsign"
                });
            }

            options.Add(new MessageOption()
            {
                Label = "Aircraft too large",
                FullString = "Aircraft is too large for this airport"
            });

            options.Add(new MessageOption() {
                    Label = "Unable, Divert",   
                    FullString = "Airport is unable to accept arriving traffic. Please divert to a suitable airport."
                });

            // The two No Light Aircraft entries share a label and differ only in the advice: a
            // ground emitter tells the pilot to start elsewhere, and any other emitter tells them
            // to divert.
            if (Emitter.Type == ATCEntityType.Ground)
            {
                options.Add(new MessageOption()
                {
                    Label = "No Light Aircraft",
                    FullString = "No light aircraft accepted at this time. Please start at a more appropriate airport."
                });
            }
            else
            {
                options.Add(new MessageOption()
                {
                    Label = "No Light Aircraft",
                    FullString = "No light aircraft accepted at this time. Please divert to a more appropriate airport."
                });
            }
                       
            options.Add(new MessageOption()
            {
                Label = "Traffic Alert",
                FullString = "traffic alert, check surroundings immediately",
                ShortcutText = "Traffic Alert."
            });
            options.Add(new MessageOption()
            {
                Label = "Thank you",
                FullString = "Thank you",
                ShortcutText = "Thank you"
            });
            options.Add(new MessageOption()
            {
                Label = "Thank you, good day",
                FullString = "Thank you, good day",
                ShortcutText = "Thanks Good Day"
            });
            options.Add(new MessageOption
            {
                Label = "You're welcome",
                FullString = "You're welcome",
                ShortcutText = "You're welcome"
            });
            options.Add(new MessageOption()
            {
                Label = "I'm sorry",
                FullString = "I'm sorry",
                ShortcutText = "Sorry"
            });
                    
            // The same three admin announcements as the aircraft list, appended last.
            if (ATCAviationDataManager.AviationDataManger.IsAdmin())
            {
                options.Add(new MessageOption()
                {
                    Label = "Testing is in progress.",
                    FullString = "Testing is in progress, please remain outside of this airspace. Thank you.",
                });
                    
                options.Add(new MessageOption()
                {
                    Label = "I'm testing something.",
                    FullString = "I'm testing something, I apologize for the disruption.",
                });
                    
                options.Add(new MessageOption()
                {
                    Label = "Thank you (enjoy flight)",
                    FullString = "Hi Everyone, Thank you for being RenleLix Pro Subscribers! Enjoy your flight!",
                });
            }
        }

        public override string ToString(bool synth)
        {
            // Requires a selected option; reads '<receiver>, <option text>'.
            return string.Format("{0}, {1}", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
        }

        public override string GetShortcutName()
        {
            // Entries such as Aircraft too large set no ShortcutText, so for them this returns
            // whatever MessageOption holds by default.
            return this.SelectedOptions[0].ShortcutText;
        }
    }
}
