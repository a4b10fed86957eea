/*
 * Models a battery as a charge in amp-seconds. Each Update drains it by the present Amps and
 * reports what is left as a fraction of full capacity.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class Battery : PowerProviderSubSystem, IBattery
    {
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Backing Fields                                                 ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        float _ampsHr;
        float _percentageRemaining;
        float _remaining;

        public float AmpsHr
        {
            get { return _ampsHr; }
            // Setting the capacity also refills the charge, so 24 Ah gives 86400 amp-seconds.
            set { _ampsHr = value; _remaining = value * 3600; }
        }

        public float PercentageRemaining
        {
            get { return _percentageRemaining; }
            set { _percentageRemaining = value; }
        }

        public override void Update(float dt)
        {
            _remaining -= Amps * dt;
            // This is a fraction, not a percent: 10 A for 0.1 s from a full 24 Ah leaves
            // 86399/86400.
            PercentageRemaining = _remaining / (AmpsHr * 3600);
            base.Update(dt);
        }
    }
}
