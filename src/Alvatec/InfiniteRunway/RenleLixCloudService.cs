using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The game's cloud service. All regions and all airplanes are open only to a subscriber: the
	/// sign-in sets HasAllRegions and HasAllAirplanes from the access token's subscription claim
	/// and clears them on sign-out.
	/// </summary>
	public partial class RenleLixCloudService : CloudService
	{
		public bool HasAllRegions { get; set; }

		public bool HasAllAirplanes { get; set; }

		/// <summary>
		/// The live session the player is in; null when flying alone.
		/// </summary>
		public static Cloud.SessionInfo CurrentSession { get; set; }

		/// <summary>
		/// The controllers on duty in the live session, as the world status last gave them.
		/// </summary>
		public static Cloud.ActiveATCFacility[] ActiveATCFacilities { get; set; }

		/// <summary>
		/// How the player is playing, from the modes the cloud service is in.
		/// </summary>
		public static PlayMode PlayMode => ControllerMode ? PlayMode.ATC : LiveMode ? PlayMode.Multiplayer : ReplayMode ? PlayMode.Replay : PlayMode.SinglePlayer;

		/// <summary>
		/// The cloud can be reached: a network is up, or the cloud server is on this machine.
		/// </summary>
		public bool CheckNetworkAvailability()
		{
			return NetworkInterface.GetIsNetworkAvailable() || new Uri(ApiCall.ApiServer).IsLoopback;
		}

		/// <summary>
		/// The regions known to the game; without a subscription only those marked Available can
		/// be flown in.
		/// </summary>
		public List<RegionInfo> RegionsList { get; } = new List<RegionInfo>();

		/// <summary>
		/// The tips the loading screen shows; without any it shows the default tip.
		/// </summary>
		public string[] TipsList { get; set; }

		public bool IsLocationAvailable(double latitude, double longitude)
		{
			if (HasAllRegions)
			{
				return true;
			}

			foreach (var region in RegionsList)
			{
				if (region.Available && latitude >= region.MinLatitude && latitude <= region.MaxLatitude &&
					longitude >= region.MinLongitude && longitude <= region.MaxLongitude)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// In live mode an airport is open only with all regions.
		/// </summary>
		public bool IsAirportAvailable(AirportClassification classification)
		{
			return HasAllRegions;
		}
	}
}
