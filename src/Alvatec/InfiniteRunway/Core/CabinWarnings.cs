using Alvatec.Framework.Vars;
#if IPHONE
using NativeBuzzer = Alvatec.InfiniteRunway.iOS.Core.Buzzer;
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
using NativeVariable = Alvatec.InfiniteRunway.iOS.Core.Variable;
#else
using NativeBuzzer = Alvatec.RenleLix.Native.Core.Buzzer;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeVariable = Alvatec.RenleLix.Native.Core.Variable;
#endif

namespace Alvatec.InfiniteRunway.Core
{
	public partial class CabinWarnings : ElectricalPoweredSubSystem
	{
		private bool seatbeltSignState;
		private bool noSmokingSignState;
		private bool seatbeltSignSoundState = false;
		private bool disableDing = false;
		public bool SeatbeltSignState
		{
			set
			{
				seatbeltSignState = value;
			}
		}
        public bool NoSmokingSignState
		{
			set
			{
				noSmokingSignState = value;
			}
		}
		public bool SeatbeltSignSoundState
		{
			set
			{ 
				seatbeltSignSoundState = value;
			}
		}

		public bool DisableDing
		{
			set
			{
				disableDing = value;
			}
		}

		private void OnSeatbeltSignChanged()
		{
			AircraftSystems.AircraftVar(UpdateSeatbeltSignVariables);
			if (disableDing)
			{
				return;
			}
			AircraftSystems.AircraftVar(PlaySeatbeltDing);
		}

		private void OnNoSmokingSignChanged()
		{
			AircraftSystems.AircraftVar(UpdateNoSmokingSignVariables);
			if (disableDing)
			{
				return;
			}
			AircraftSystems.AircraftVar(PlayNoSmokingDing);
		}
	}
}
