/*
 * CloudService holds connection, authentication, in-app purchase and subscription state in private
 * fields, and exposes much of it through public properties that declare only setters. Results
 * reach other code through events rather than return values: score, award, ranking and
 * flight-upload outcomes come in success and failure pairs, followed by coin-pack, game-item and
 * username-change events. Protected On… hooks carry the data for purchase and flight-upload
 * outcomes, and virtual methods let a subclass supply its own purchase, ranking and display-name
 * behavior. Static flags for live, controller and replay modes are shared by every instance. The
 * nested ProductsData is a protobuf contract holding a Guid array.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using Alvatec.FlightLogModel;
using Alvatec.RenleLix;
using Alvatec.RenleLix.DataTypes;
using Alvatec.OnlineSession.Services;
using Alvatec.Profiling;
using Alvatec.Util;
using Foundation;
using LZ4;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    public class CloudService
    {
        private bool autoLoginFailed;

        private ResponseMessage lastConnectionError;

        private GameItem[] gameItems;

        private bool canMakePayments;

        private bool isIAPSystemReady;

        private bool isServerDownForMaintenance;

        private bool isProductRequestPending;

        private bool isAuthenticated;

        /// <summary>
        /// connectionStatus and iapConnectionStatus are separate values, so the general server link
        /// and the purchase system can each report a different state at the same time.
        /// </summary>
        private ConnectionStatus connectionStatus;

        private ConnectionStatus iapConnectionStatus;

        private SubscriptionPersistentData subscriptionsInfo;

        /// <summary>
        /// Protected rather than private, so subclasses can read and set this flag directly.
        /// </summary>
        protected bool wasProductFileAbsent;

        /// <summary>
        /// Holds only a file name with no directory part.
        /// </summary>
        private const string ProductsFilename = "Products.pbf";

        private const string SubscriptionFile = "LocalData.dat";

        /// <summary>
        /// These three flags are static, so a value set through one CloudService is seen by every
        /// instance.
        /// </summary>
        private static bool liveMode;

        private static bool controllerMode;

        private static bool replayMode;

        /// <summary>
        /// Subscribers to the failure events get typed arguments only from ScoreSubmissionFailed
        /// and FlightuploadFailed. AwardSubmissionFailed, ScoresRetrievalFailed,
        /// UserScoreRetrievalFailed, FlightRankingRetrievalFailed and
        /// UserFlightRankingRetrievalFailed are plain EventHandler, so a handler on those receives
        /// nothing beyond the sender and EventArgs.
        /// </summary>
        public event EventHandler<ScoreSubmissionEventArgs> ScoreSubmittedSuccessfully;

        public event EventHandler<ScoreSubmissionEventArgs> ScoreSubmissionFailed;

        public event EventHandler AwardSubmittedSuccessfully;

        public event EventHandler AwardSubmissionFailed;

        public event EventHandler<ScoresRetrievedEventArgs> ScoresRetrievedSuccessfully;

        public event EventHandler ScoresRetrievalFailed;

        public event EventHandler<ScoreRetrievedEventArgs> UserScoreRetrievedSuccessfully;

        public event EventHandler UserScoreRetrievalFailed;

        public event EventHandler<FlightRankingRetrievedEventArgs> FlightRankingRetrievedSuccessfully;

        public event EventHandler FlightRankingRetrievalFailed;

        public event EventHandler<UserFlightRankingRetrievedEventArgs> UserFlightRankingRetrievedSuccessfully;

        public event EventHandler UserFlightRankingRetrievalFailed;

        public event EventHandler<FlightUploadedEventArgs> FlightUploadedSuccessfully;

        public event EventHandler<FlightUploadedEventArgs> FlightuploadFailed;

        // IAP events
        public event EventHandler CoinPackPurchaseCompleted;

        /// <summary>
        /// Unlike CoinPackPurchaseCompleted, which is a plain EventHandler, the failure event
        /// carries CoinPackPurchaseEventArgs.
        /// </summary>
        public event EventHandler<CoinPackPurchaseEventArgs> CoinPackPurchaseFailed;

        /// <summary>
        /// All three game-item stages share GameItemPurchaseEventArgs, so one handler method can be
        /// attached to started, completed and failed alike.
        /// </summary>
        public event EventHandler<GameItemPurchaseEventArgs> GameItemPurchaseStarted;

        public event EventHandler<GameItemPurchaseEventArgs> GameItemPurchaseCompleted;

        public event EventHandler<GameItemPurchaseEventArgs> GameItemPurchaseFailed;

        public event EventHandler UsernameChangeStarted;

        public event EventHandler UsernameChangedSuccessfully;

        public event EventHandler<UsernameChangedEventArgs> UsernameChangedFailed;

        /// <summary>
        /// Most public properties in this class declare only a setter, so outside code can assign
        /// them but has no getter here to read them. PlatformID and ReplayMode are the exceptions.
        /// </summary>
        public bool AutoLoginFailed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public ResponseMessage LastConnectionError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public List<Guid> PurchasedItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public GameItem[] GameItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public bool CanMakePayments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public bool IsIAPSystemReady
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public bool IsServerDownForMaintenance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public bool IsProductRequestPending
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// Static get-only auto-property, so the language allows it to be assigned only in a static
        /// initializer or static constructor of CloudService, and all instances see the same value.
        /// </summary>
        public static RenleLix.DataTypes.PlatformID PlatformID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
        }

        public bool IsAuthenticated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// The property shares its name with its type. Inside this class C# resolves
        /// ConnectionStatus to the type or to the property depending on whether it is used in a
        /// type or a value position.
        /// </summary>
        public ConnectionStatus ConnectionStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public ConnectionStatus IAPConnectionStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// The failure hook takes a ResponseMessage plus free text, while the started and completed
        /// hooks take only the item Guid, matching the data each outcome has available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnGameItemPurchaseFailed(ResponseMessage status, string errorMessage)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnGameItemPurchaseStarted(Guid itemID)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnGameItemPurchaseCompleted(Guid itemID)
        {
        }

        /// <summary>
        /// Both flight-upload hooks take the flight's Guid, which lets a listener match success or
        /// failure to a specific upload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnFlightUploadFailed(Guid id)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnFlightUploadedSuccessfully(Guid id)
        {
        }

        /// <summary>
        /// These methods are virtual, so a call through a CloudService reference runs a subclass
        /// override when one exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void InitializeStandaloneIAP()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void GetUserFlightRanking(TimeScope scope)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void PurchaseGameItem(Guid guid)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UnlockPurchase(Guid gameItemID)
        {
        }

        /// <summary>
        /// Internal virtual: only code in the same assembly can call it, and only subclasses in
        /// that assembly can override it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateDisplayName(string username)
        {
        }

        public SubscriptionPersistentData SubscriptionsInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// The save and load methods take no parameters and return void, so whatever they read or
        /// write comes from state reachable from this object or from static state, not from
        /// arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveSubscriptionFile()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSubscriptionFile()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveProducts()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadProducts()
        {
        }

        public static bool LiveMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public static bool ControllerMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public static bool ReplayMode
        {
            // Reads the static backing field directly, so every caller sees the current shared
            // replay flag.
            get
            {
                return replayMode;
            }
            // The setter is internal, so code outside the assembly can read ReplayMode but cannot
            // change it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CloudService()
        {
        }

        [ProtoContract]
        public class ProductsData
        {
            /// <summary>
            /// Field number 1 is what is written to the wire. Renumbering it would stop previously
            /// serialized ProductsData from mapping back to this property.
            /// </summary>
            [ProtoMember(1)]
            public Guid[] Products
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ProductsData()
            {
            }
        }
    }
}
