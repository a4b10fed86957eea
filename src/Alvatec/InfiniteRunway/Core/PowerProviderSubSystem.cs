using System.Collections.Generic;
using Alvatec.Framework;
using Alvatec.Framework.Vars;
#if IPHONE
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
#else
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
#endif
namespace Alvatec.InfiniteRunway.Core
{
	public class PowerProviderSubSystem : AircraftSubSystemsBase, IElectricalSubSystemComponent, System.IDisposable
	{
		private bool _isOn;
		float voltage;
		float _amps;
		List<IElectricalSubSystemComponent> poweredSubsystems;
		float electricalLoad;
		IElectricalSubSystemComponent powerSource;

		public bool IsOn
		{
			get { return _isOn; }
			set
			{
				_isOn = value;
			}
		}

		public float Voltage
		{
			get { return voltage; }
			set
			{
				voltage = value;
			}
		}

        public float Amps
		{
			get { return _amps; }
			set
			{ 
				_amps = value;
			}
		}

        public List<IElectricalSubSystemComponent> PoweredSubsystems
		{
			set
			{
				poweredSubsystems = value;
			}
		}

        public override void Dispose()
		{
			base.Dispose();

		}

		public void AddPoweredSubSystem(IElectricalSubSystemComponent subsystem)
		{
			if (poweredSubsystems == null)
				poweredSubsystems = new List<IElectricalSubSystemComponent>();

			lock (poweredSubsystems)
			{
				poweredSubsystems.Add(subsystem);
			}
		}
    
		public override void Update(float dt)
		{
			var s = poweredSubsystems != null ? string.Join(",", poweredSubsystems): "empty";
			SimLogger.Log("Powerprovider {0}: is On {1} voltage {2} amps {3} subsystems {4}", GetType().Name, _isOn, voltage, _amps, s);
			AircraftSystems.AircraftVar(delegate
            {     
				if (!_isOn)
					return;
				
				lock (poweredSubsystems ?? new List<IElectricalSubSystemComponent>())
                {
					if (poweredSubsystems == null)
                        return;
					
					foreach (IElectricalSubSystemComponent poweredSubsystem in poweredSubsystems)
					{
						if (poweredSubsystem.OverVoltageType == OverVoltageType.Bulb)
						{
							PoweredSubsystem(poweredSubsystem);
						}
						else
						{
							if (voltage < poweredSubsystem.VoltageLimit)
							{
								continue;
							}
							PoweredSubsystem(poweredSubsystem);
						}                          
					}
				}

                void PoweredSubsystem(IElectricalSubSystemComponent component)
                {
					component.Voltage = voltage;
					component.Amps = _amps / (float)poweredSubsystems.Count;
					component.ElectricalLoad = electricalLoad;
					component.PowerSource = powerSource;
					component.Update(dt);
				}
			});
		}

		public float ElectricalLoad
		{
			get { return electricalLoad; }
			set
			{
				electricalLoad = value;
			}
		}

		public IElectricalSubSystemComponent PowerSource
		{
			get { return powerSource; }
			set
			{
				powerSource = value;
			}
		}
	}
}
