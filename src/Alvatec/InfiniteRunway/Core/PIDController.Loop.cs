using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The control loop: for the error e = Target - measurement, the output is
    /// FinalOutputModifier x (Kp e + Ki I + Kd D), where I sums e dt and decays by
    /// DecayCoefficient each update (held within MinimumIntegral..MaximumIntegral with
    /// AntiWindup) and D is the measurement's rate of change, negated, so a new target gives no
    /// kick. The P+I part is held to +-MaxProportionalIntegralOutAbsolute and the D part to
    /// +-MaxDerivativeOut.
    /// </summary>
    public partial class PIDController
    {
        double integral;
        bool hasMeasurement;

        public double Kp { get; set; }
        public double Ki { get; set; }
        public double Kd { get; set; }

        public double ProportionalGain { get => Kp; set => Kp = value; }
        public double IntegralGain { get => Ki; set => Ki = value; }
        public double DerivativeGain { get => Kd; set => Kd = value; }

        public double DecayCoefficient { get; set; } = 1;
        public double FinalOutputModifier { get; set; } = 1;
        public bool AntiWindup { get; set; }
        public double MaximumIntegral { get; set; } = double.MaxValue;
        public double MinimumIntegral { get; set; } = double.MinValue;
        public double MaxProportionalIntegralOutAbsolute { get; set; } = double.MaxValue;
        public double MaxDerivativeOut { get; set; } = double.MaxValue;

        /// <summary>
        /// The measurement of the last update, which the next one differentiates against.
        /// </summary>
        public double DerivativeMeasurement { get; set; }

        public double Target { get; set; }

        public float TargetValue { get => (float)Target; set => Target = value; }

        /// <summary>
        /// The gains of a controller definition.
        /// </summary>
        public PIDControllerDefinition Parameters
        {
            set
            {
                Kp = value.Kp;
                Ki = value.Ki;
                Kd = value.Kd;
            }
        }

        public double Update(float measurement, float dt)
        {
            double error = Target - measurement;
            integral = integral * DecayCoefficient + error * dt;
            if (AntiWindup)
                integral = Math.Clamp(integral, MinimumIntegral, MaximumIntegral);
            double derivative = hasMeasurement && dt > 0 ? -(measurement - DerivativeMeasurement) / dt : 0;
            DerivativeMeasurement = measurement;
            hasMeasurement = true;

            double pi = Math.Clamp(Kp * error + Ki * integral, -MaxProportionalIntegralOutAbsolute, MaxProportionalIntegralOutAbsolute);
            double d = Math.Clamp(Kd * derivative, -MaxDerivativeOut, MaxDerivativeOut);
            return FinalOutputModifier * (pi + d);
        }

        /// <summary>
        /// Clears the integral and the derivative's history.
        /// </summary>
        public void Reset()
        {
            integral = 0;
            hasMeasurement = false;
        }
    }
}
