using System.IO;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The signed-in player's controller grade, XP and rank, as the cloud keeps them.
	/// </summary>
	public partial class RenleLixCloudService
	{
		public static CurrentUserInfo CurrentUserInfo { get; set; }

		/// <summary>
		/// Sends the device's purchases to the purchase server, which answers the account they belong to.
		/// </summary>
		public Task<CheckSubscriptionExLoginResponse> RegisterPurchaseEx(PurchaseInfo[] purchases)
		{
			return ApiCall.CheckSubscriptionExLogin(purchases);
		}

		public CurrentUserInfo UserInfo => CurrentUserInfo;

		/// <summary>
		/// Fetches the signed-in player's grade; on failure the last one known is kept.
		/// </summary>
		public async Task RefreshGradeInfo()
		{
			var user = InfiniteRunwayGame.Instance.AuthManager.Status.User;
			var response = await ApiCall.CallMethod(ApiCall.ApiServer, "users/" + user.Id + "/grade", null);
			if (response == null || !response.IsSuccessStatusCode)
				return;

			var grade = Serializer.DeserializeJsonDataContract<GradeInfo>(await new StreamReader(await response.Content.ReadAsStreamAsync()).ReadToEndAsync());
			CurrentUserInfo = new CurrentUserInfo { GradeDetails = grade.GradeDetails, TotalXP = grade.TotalXP, ATCOperations = grade.ATCOperations, ATCRank = grade.ATCRank };
		}

		/// <summary>
		/// The cloud calls keep no cookies (ApiCall's client takes none) and nothing is cached on
		/// disk, so there is nothing to delete.
		/// </summary>
		public void DeleteCacheAndCookies()
		{
		}
	}
}
