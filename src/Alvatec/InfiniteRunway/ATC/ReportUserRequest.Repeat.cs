/*
 * Defines the reportable reasons and the message that files a report against a user. ReportReason
 * is a data-contract record of reason text, an integer report type and facility names; its
 * FacilityTypes setter converts entity types into those names. ReportUserRequest keeps one static
 * reason table shared by all instances. It offers only the Session-type reasons as reply options
 * and always attaches the full table as the REPORTREASONS named argument. Sending marks the report
 * as non-emergency and attaches the ghosting time.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Only the three DataMember properties are serialized; FacilityTypes is write-only and reaches
    /// the wire solely through Facilities.
    /// </summary>
    [DataContract()]
    public class ReportReason
    {
        private ATCEntityType[] _FacilityTypes;

        public ReportReason()
        {

        }
        [DataMember()]
        public string Reason
        {
            set;
            get;
        }
        [DataMember()]
        public string[] Facilities
        {
            set;
            get;
        }

        /// <summary>
        /// Holds the integer value of ReportUserRequest.ReportType: 0 for Session, 1 for Report.
        /// </summary>
        [DataMember()]
        public int ReportType
        {
            set;
            get;
        }

        /// <summary>
        /// Converts each entity type to its enum name and overwrites Facilities, so {Ground, Tower}
        /// becomes {"Ground", "Tower"}; the array must not be null, because its Length is read.
        /// </summary>
        public ATCEntityType[] FacilityTypes
        {
            set
            {
                _FacilityTypes = value;

                string[] stringTypes = new string[value.Length];

                for (int i = 0; i < value.Length; i++)
                {
                    stringTypes[i] = value[i].ToString();
                }
                Facilities = stringTypes;
            }

        }

    }

    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Ground, ATCEntityType.Tower })]
    public class ReportUserRequest : ATCMessage
    {
        // Report follows Session implicitly, so it has the value 1.
        public enum ReportType
        {
            Session = 0,
            Report
        }

        // Stays 0 until GhostingTime is set, and Sending attaches whatever value it holds.
        private double _GhostingTime;

        public const string SoftGhost = "0";
        public const string Hard10Minutes = "10";
        public const string Hard60Minutes = "60";

        public ReportUserRequest()
            : base()
        {
        }

        public double GhostingTime
        {
            set
            {
                _GhostingTime = value;
            }
        }

        // Write-only and static, so assigning it replaces the reason table for every instance,
        // including what later UpdateMessageOptions calls offer and attach.
        public static ReportReason[] ReportReasons
        {
            set
            {
                _ReportReasons = value;
            }
        }

        // Default table of 17 reasons. Only three are Session type; the rest are Report type,
        // which travel in the attached table but are not listed as options.
        private static ReportReason[] _ReportReasons = new ReportReason[]
        {
            new ReportReason()
            {
                Reason = "Did not follow controller instructions.",
                ReportType = (int)ReportType.Report,
                Facilities = new string[] {
                    ATCEntityType.Approach.ToString(),
                    ATCEntityType.Center.ToString(),
                    ATCEntityType.Departure.ToString(),
                    ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString(),
                }
            },
            new ReportReason()
            {
                Reason = "Used inappropriate language.",
                ReportType = (int)ReportType.Session,
                Facilities = new string[] {
                    ATCEntityType.Approach.ToString(),
                    ATCEntityType.Center.ToString(),
                    ATCEntityType.Departure.ToString(),
                    ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString(),
                }
            },
            new ReportReason()
            {
                Reason = "Flew too low over populated area.",
                ReportType = (int)ReportType.Report,
                Facilities = new string[] {
                    ATCEntityType.Approach.ToString(),
                    ATCEntityType.Departure.ToString(),
                }
            },
            new ReportReason()
            {
                Reason = "Offending callsign.",
                ReportType = (int)ReportType.Session,
                Facilities = new string[] {
                    ATCEntityType.Approach.ToString(), ATCEntityType.Center.ToString(),
                    ATCEntityType.Departure.ToString(), ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString()
                }
            },
            new ReportReason()
            {
                Reason = "Is flying a jetliner (Airbus A380, Airbus A320, Airbus A300, " +
                    "Boeing 737 (L or W or 800), Boeing 747 (2, F, 700, 400), Boeing 777 (Lr, F), " +
                    " Boeing 767 (F), Boeing 757) in GA lesson.",
                ReportType = (int)ReportType.Report,
                Facilities = new string[] {   ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString()
                }
            },
            new ReportReason()
            {
                Reason = "Is flying a non-jetliner (other than only Airbus A380, Airbus A320, " +
                    "Airbus A300, Boeing 737 (L or W or 800), Boeing 747 (2, F, 700, 400), " +
                    "Boeing 777 (Lr, F), Boeing 767 (F), Boeing 757) in Jetliner lesson.",
                ReportType = (int)ReportType.Report,
                Facilities = new string[] {   ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString()
                }
            },

            new ReportReason()
            {
                Reason = "Failure to adhere to traffic command.",
                ReportType = (int)ReportType.Session,
                Facilities = new string[] {
                    ATCEntityType.Approach.ToString(), ATCEntityType.Center.ToString(),
                    ATCEntityType.Departure.ToString()
                }
            },
            new ReportReason()
            {
                Reason = "Reports called into departure from a GA inbound different that then where reporting", ReportType = (int)ReportType.Report,  Facilities = new string[]{ATCEntityType.Departure.ToString()}
            },
             new ReportReason()
             {
                  Reason="VNAV is not on.", ReportType = (int)ReportType.Report, Facilities=new string[]{ATCEntityType.Ground.ToString(), ATCEntityType.Tower.ToString()}
             },
             new ReportReason()
             {
                 Reason="VNAV or LNAV is not on.", ReportType = (int)ReportType.Report, Facilities=new string[]{ATCEntityType.Center.ToString()}
             },
              new ReportReason()
             {
                Reason="Flew at speed below takeoff speed and within close proximity to taxiway.", ReportType = (int)ReportType.Report, Facilities=new string[] {ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString()}
             },
              new ReportReason()
             {
                Reason="Entered restricted area.", ReportType= (int)ReportType.Report, Facilities = new string[] {ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString(), ATCEntityType.Center.ToString()}
             },
                new ReportReason()
             {
                Reason="Entered other jetway.", ReportType= (int)ReportType.Report, Facilities = new string[] {ATCEntityType.Ground.ToString(),
                    ATCEntityType.Tower.ToString(), ATCEntityType.Center.ToString()}
             },
              new ReportReason()
             {
                Reason="Taxiied on runway", ReportType= (int)ReportType.Report, Facilities = new string[] {ATCEntityType.Ground.ToString()}
             }
             ,
              new ReportReason()
             {
                Reason="Taxiied off pavement.", ReportType= (int)ReportType.Report,  Facilities = new string[] {ATCEntityType.Ground.ToString()}
             }
             ,
              new ReportReason()
             {
                Reason="Landed off pavement.", ReportType= (int)ReportType.Report,  Facilities = new string[] {           ATCEntityType.Tower.ToString()}
             }
             ,
                new ReportReason()
             {
                Reason="Pushed back without requesting permission or got tow.", ReportType= (int)ReportType.Report,  Facilities = new string[] {           ATCEntityType.Tower.ToString(),
                ATCEntityType.Ground.ToString() }
             }
        };
        // Rebuilds Options from scratch on each call; with the default table it yields three
        // options, each using the reason text as both display text and value.
        public override void UpdateMessageOptions()
        {
            Options = new List<MessageOption>();

            foreach (var report in _ReportReasons)
            {
                // Report-type reasons are skipped here; they still travel in the REPORTREASONS
                // argument below.
                if (report.ReportType == (int)ReportType.Session)
                {
                    Options.Add(new MessageOption(report.Reason, report.Reason));
                }
            }

            // this really must be done, for the server depends on it.

            SetNamedArgument("REPORTREASONS", _ReportReasons);
        }

        public override void Sending()
        {
            base.Sending();

            // Set after base.Sending, so this value replaces whatever the base step left in
            // HelpMessage.
            HelpMessage = "REPORT";

            // bool.ToString gives "False", so the option holds that capitalized text.
            SetOption("IS.EMERGENCY", false.ToString());

            SetNamedArgument("GHOSTING_TIME", _GhostingTime);

        }

    }
}
