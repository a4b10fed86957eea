using System;
using System.Net.Http;
using System.Collections.Generic;
using ProtoBuf;
using System.IO;
using System.Linq;
using System.Timers;
using Newtonsoft.Json.Linq;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Holds the purchased item IDs and the store's game items, and raises purchase and flight
	/// upload events to subscribers.
	/// </summary>
	public class CloudService
	{
        bool waitingForLogin = false;
        bool isLogoutPending;
        ResponseMessage lastConnectionError;

        private Alvatec.InfiniteRunway.Cloud.GameItem[] products;
		private bool iAPSystemIsReady;
		private bool serverIsDown;
		private ConnectionStatus _IAPConnectionStatus;
		private List<Guid> purchasedItems;

		private const string ProductsFilename = "Products.pbf";
		protected bool wasProductFileAbsent = false;
		bool _autoLoginFailed;
		static private bool _liveMode = false;
		static private bool _playbackMode = false;
		static private bool _controllerMode = false;

        public bool AutoLoginFailed { set => _autoLoginFailed = value; }

        public event EventHandler<FlightUploadedEventArgs> FlightUploadedSuccessfully;
        public event EventHandler<FlightUploadedEventArgs> FlightuploadFailed;

        public ResponseMessage LastConnectionError { set => lastConnectionError = value; }

        /// <summary>
        /// Sets the list of items purchased by the user
        /// </summary>
        public List<Guid> PurchasedItems { set => purchasedItems = value; }

        /// <summary>
        /// Sets the array of GameItems available in the store.
        /// </summary>
        public GameItem[] GameItems { set => products = value; }

        /// <summary>
        /// The store's item for the product; null when the store has not offered it.
        /// </summary>
        public GameItem GetGameItemByProductID(Guid productID)
        {
            return products?.FirstOrDefault(p => p.ProductID == productID);
        }

        public event EventHandler<GameItemPurchaseEventArgs>	GameItemPurchaseStarted;
		public event EventHandler<GameItemPurchaseEventArgs>	GameItemPurchaseCompleted;
        public event EventHandler<GameItemPurchaseEventArgs>	GameItemPurchaseFailed;
		public static RenleLixCloudService Instance => InfiniteRunwayGame.Instance.CloudService;
		public static bool LiveMode { get => _liveMode; set => _liveMode = value; }
		public static bool ControllerMode { get => _controllerMode; set => _controllerMode = value; }
		public static bool ReplayMode { get => _playbackMode; internal set => _playbackMode = value ; }
		/// <summary>
		/// Set while the scenery editor is open: airports then keep each object's GeoJSON feature for saving.
		/// </summary>
		public static bool SceneryEditor { get; set; }

		[ProtoContract]
		public class ProductsData
		{
			[ProtoMember(1)]
			public Guid [] Products {get; set;}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnGameItemPurchaseFailed(ResponseMessage status, string errorMessage)
		{
			// Raised only when a handler is attached; the item ID is always an empty Guid because
			// a failure is not tied to one item here.
			if (GameItemPurchaseFailed != null)
			{
				GameItemPurchaseEventArgs e = new GameItemPurchaseEventArgs(new Guid(), status, errorMessage);
				// Purchase events pass a null sender, unlike the flight upload events, which pass
				// this instance.
				GameItemPurchaseFailed(null,e);
			}

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnGameItemPurchaseStarted(Guid itemID)
		{
			if (GameItemPurchaseStarted != null)
			{
				GameItemPurchaseEventArgs e = new GameItemPurchaseEventArgs(itemID, ResponseMessage.Unassigned, "Purchase Started");
				GameItemPurchaseStarted(null, e);
			}

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnGameItemPurchaseCompleted(Guid itemID)
		{
			if (GameItemPurchaseCompleted != null)
			{
				GameItemPurchaseEventArgs e = new GameItemPurchaseEventArgs(itemID, ResponseMessage.Unassigned, "Purchase Completed");
				GameItemPurchaseCompleted(null, e);
			}

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnFlightUploadFailed(Guid id)
		{
			// The event args always carry ResponseMessage.Error, whatever caused the failure.
			if (FlightuploadFailed != null)
			{
				FlightUploadedEventArgs e = new FlightUploadedEventArgs(id, ResponseMessage.Error);
				FlightuploadFailed(this, e);
			}

		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnFlightUploadedSuccessfully(Guid id)
		{
			if (FlightUploadedSuccessfully != null)
			{
				FlightUploadedSuccessfully(this, new FlightUploadedEventArgs(id, ResponseMessage.OK));
			}
		}
		/// <summary>
		/// Gets the user flight ranking.
		/// </summary>
		/// <param name="scope">Scope.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void GetUserFlightRanking(TimeScope scope)
		{
		}
		/// <summary>
		/// Purchases the game item.
		/// </summary>
		/// <param name="guid">Unique ID for the GameItem</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void PurchaseGameItem(Guid guid)
		{
			OnGameItemPurchaseStarted(guid);
			Core.InfiniteRunwayCore.Instance.InAppPurchaseManager.PurchaseProduct(guid);
		}

		/// <summary>
		/// Joins the store: the products it holds are the game items on offer, and a purchase it
		/// turns down comes back as the purchase's failure.
		/// </summary>
		public virtual void InitializeStandaloneIAP()
		{
			var store = (Utils.PlayStoreManager)Core.InfiniteRunwayCore.Instance.InAppPurchaseManager;
			GameItems = store.Products;
			store.TransactionFailed += (sender, e) => OnGameItemPurchaseFailed(ResponseMessage.AppStoreError, e.Message);
		}
		/// <summary>
		/// Unlocks a purchased game or subscription item.
		/// </summary>
		/// <param name="gameItemID">Game item ID.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UnlockPurchase(Guid gameItemID)
		{
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void UpdateDisplayName(string username)
		{
		}
		/// <summary>
		/// Serializes the purchased items.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveProducts()
		{
			var saveData = new ProductsData();
			// The array is sized from the list count, so purchasedItems must be non-null, or this
			// throws before anything is serialized.
			var products = new Guid[purchasedItems.Count];

			var i = 0;
			foreach (var product in purchasedItems)
			{
				products[i] = product;
				++i;
			}

			saveData.Products = products;

			// The serialized bytes stay in this memory stream and are dropped when it is disposed;
			// no file is written.
			using (var data = new MemoryStream())
			{
				try
				{
					ProtoBuf.Serializer.Serialize<ProductsData>(data, saveData);
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
		/// <summary>
		/// Loads the purchased items.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadProducts()
		{
			// The list is replaced before reading, so earlier purchases are discarded even when
			// nothing is loaded.
			purchasedItems = new List<Guid>();

			// The stream is new and empty, so deserializing it yields an instance with Products
			// left null and the method returns with an empty list.
			var d = new MemoryStream();

			var productData = ProtoBuf.Serializer.Deserialize<ProductsData>(d);

			// A missing or empty save leaves purchasedItems as an empty list rather than null.
			if (productData == null || productData.Products == null)
			{
				return;
			}

			foreach (var product in productData.Products)
			{
				// Duplicate IDs in the saved data are kept once, preserving first-seen order.
				if (!purchasedItems.Contains(product))
				{
					purchasedItems.Add(product);
				}
			}
		}

		public bool CanMakePayments { set { } }
		public bool IsIAPSystemReady { get => iAPSystemIsReady; internal set => iAPSystemIsReady = value; }
		public ConnectionStatus IAPConnectionStatus 
		{
			set
			{
				_IAPConnectionStatus = value;
			}
		}

		/// <summary>
		/// Contructs a Cloud object that provides access to cloud purchasing and flight uploading facilities.
		/// </summary>
		public CloudService()
		{

			// Loading in the constructor guarantees purchasedItems is non-null before SaveProducts
			// can run.
			LoadProducts();
		}
		public bool IsServerDownForMaintenance { set => serverIsDown = value; }
		/// <summary>
		/// This property reads and writes the isLogoutPending field.
		/// </summary>
		public bool IsProductRequestPending { get => isLogoutPending; internal set => isLogoutPending = value; }
	}
}
