#if IPHONE
using NativeBuzzer = Alvatec.InfiniteRunway.iOS.Core.Buzzer;
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
#else
using NativeBuzzer = Alvatec.RenleLix.Native.Core.Buzzer;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
#endif

namespace Alvatec.InfiniteRunway.Core
{
	/// <summary>
	/// The signs on the cockpit's variables: a sign set another way since the last update lights or
	/// darkens, and chimes once unless dings are off.
	/// </summary>
	public partial class CabinWarnings
	{
		private bool shownSeatbeltSign;
		private bool shownNoSmokingSign;

		public override void Update(float dt)
		{
			base.Update(dt);
			if (seatbeltSignState != shownSeatbeltSign)
			{
				shownSeatbeltSign = seatbeltSignState;
				OnSeatbeltSignChanged();
			}
			if (noSmokingSignState != shownNoSmokingSign)
			{
				shownNoSmokingSign = noSmokingSignState;
				OnNoSmokingSignChanged();
			}
		}

		private void UpdateSeatbeltSignVariables()
		{
			NativeUserAircraft.Instance.SetVariableValue("VC_SeatbeltSign", seatbeltSignState ? 1f : 0f);
		}

		private void UpdateNoSmokingSignVariables()
		{
			NativeUserAircraft.Instance.SetVariableValue("VC_NoSmokingSign", noSmokingSignState ? 1f : 0f);
		}

		private void PlaySeatbeltDing()
		{
			NativeBuzzer.Ding("VC_SeatbeltDing");
		}

		private void PlayNoSmokingDing()
		{
			NativeBuzzer.Ding("VC_NoSmokingDing");
		}
	}
}
