/*
 * Gives a PID controller gain scheduling and gradual gain changes. Setting TargetValue or
 * TargetValueOverride calls UpdateParameters, which picks a gain step from the advanced
 * parameters. It then passes that step to Parameters, which applies small gain changes at once and
 * stores large ones as deltas. EaseIn then adds those deltas bit by bit as easeInTime grows.
 * Target changes also call Reset and restart ease-in. Output can be smoothed over wall-clock time
 * when enabled.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core
{
	public partial class PIDController
	{
		public float Error
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				error = value;
			}
		}

		public float PreviousError
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				previousError = value;
			}
		}

		public float P
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				p = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void EaseIn()
		{
			// This local hides the deltaKi field set by Parameters, so the Ki change here comes
			// only from the target jump.
			var deltaKi = 0f;
			var deltaValue = Math.Abs(targetValue - LastTargetValue);
			if (deltaValue > EaseInMaxDelta && targetValue != 0)
			{
				// A large target jump lowers Ki in proportion to the relative jump, e.g. 1000 to
				// 2000 gives a ratio of 0.5. A jump to a target of zero leaves Ki as it is.
				deltaKi = -ControllerManager.IntegralDecayRate * (deltaValue / targetValue);
			}

			// The multiplier grows with each call, so each call adds a larger share of the pending
			// delta than the one before.
			var easeInMultiplier = easeInTime / EaseInTime;

			Kp += (deltaKp * easeInMultiplier);
			Ki += (deltaKi * easeInMultiplier);
			Kd += (deltaKd * easeInMultiplier);

			// easeInTime advances by Dt times 100 per call, e.g. a Dt of 0.01 adds 1.
			easeInTime = easeInTime + (Dt * 100);
		}

		public float I
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				i = value;
			}
		}

		public float D
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				d = value;
			}
		}

		public AdvancedPIDControllerDefinition AdvancedParameters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Invalid input is logged and ignored, so the previous advanced parameters stay in
				// effect.
				if (value == null || value.Steps == null || value.Steps.Length == 0)
				{
					LogHandler.LogError($"Attempted to enable an advanced PID controller with invalid parameters");
					return;
				}

				advancedParameters = value;

				for (var i = 0; i < advancedParameters.Steps.Length; i++)
				{
					var step = advancedParameters.Steps[i];
					// A step with a null Definition is skipped by the null-conditional. A MaxI of
					// 0 is replaced by MaxOutput, and this changes the caller's definition object.
					if (step.Definition?.MaxI == 0)
						step.Definition.MaxI = step.Definition.MaxOutput;
				}
			}
		}

		public bool EnableParameterUpdates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_enableParameterUpdates = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateParameters(float referenceValue)
		{
			// A no-op unless updates are enabled and at least one step exists.
			if (!_enableParameterUpdates || advancedParameters == null || advancedParameters.Steps == null || advancedParameters.Steps.Length == 0)
				return;

			PIDControllerDefinition parameterDefinition = null;
			for (var i = 0; i < advancedParameters.Steps.Length; i++)
			{
				var step = advancedParameters.Steps[i];
				// The first step at or below the reference wins, so steps must run from highest to
				// lowest. For example, steps at 10000, 5000 and 0 with a reference of 7000 select
				// 5000.
				if (step.Altitude <= referenceValue)
				{
					parameterDefinition = step.Definition;
					break;
				}
			}

			// A reference below every step uses the last, lowest step.
			if (parameterDefinition == null)
				parameterDefinition = advancedParameters.Steps[advancedParameters.Steps.Length - 1].Definition;

			Parameters = parameterDefinition;
		}

		public PIDControllerDefinition Parameters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value == null)
					return;

				// All-zero gains mark a first load, so the gains are copied directly with no
				// easing.
				if (Kp == 0f && Ki == 0 && Kd == 0)
				{
					Kp = value.Kp;
					Ki = value.Ki;
					Kd = value.Kd;
				}
				else
				{
					// A change larger than EaseInMaxDelta stays as a pending delta for EaseIn, and
					// the current gain is kept. A smaller change is applied at once.
					var kpDelta = Math.Abs(value.Kp - Kp);
					if (kpDelta > EaseInMaxDelta)
						deltaKp = value.Kp - Kp;
					else
						Kp = value.Kp;

					var kiDelta = Math.Abs(value.Ki - Ki);
					if (kiDelta > EaseInMaxDelta)
						deltaKi = value.Ki - Ki;
					else
						Ki = value.Ki;

					var kdDelta = Math.Abs(value.Kd - Kd);
					if (kdDelta > EaseInMaxDelta)
						deltaKd = value.Kd - Kd;
					else
						Kd = value.Kd;

					// Any pending change, a rise or a drop, restarts ease-in.
					if (deltaKp != 0 || deltaKi != 0 || deltaKd != 0)
						easeInTime = 0;
				}

				// Limits are applied at once and are never eased.
				MaxI = value.MaxI;
				maxOutput = value.MaxOutput;
				minOutput = value.MinOutput;
			}
		}

		public float TargetValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// An unchanged target returns early, so the controller is not reset.
				if (value == targetValue)
					return;

				// Parameters are chosen from the new value before it is stored. LastTargetValue
				// keeps the old target for EaseIn's jump ratio.
				UpdateParameters(value);
				LastTargetValue = targetValue;
				targetValue = value;
				Reset();

				easeInTime = 0;
			}
		}

		public bool EnableTargetValueOverride
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_enableTargetValueOverride = value;
			}
		}

		public float TargetValueOverride
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value == targetValueOverride)
					return;

				// The new override drives gain selection only when overriding is enabled.
				// Otherwise the stored target does.
				var referenceValue = _enableTargetValueOverride ? value : targetValue;

				UpdateParameters(referenceValue);

				// LastTargetValue takes the normal target here, not the previous override.
				LastTargetValue = targetValue;
				targetValueOverride = value;
				Reset();

				easeInTime = 0;
			}
		}

		public float CurrentValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				currentValue = value;
			}
		}

		public float Output
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_enableOutputSmoothing)
				{
					// Samples are timestamped in seconds from the local clock, and output takes
					// the smoother's current value.
					var current = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds;
					_outputSmoothing.Add(value, current);
					output = _outputSmoothing.CurrentValue;
				}
				else
				{
					output = value;
				}
			}
		}

		public float InitialOutput
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				initialOutput = value;
			}
		}

		public bool EnableOutputSmoothing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_enableOutputSmoothing = value;
			}
		}

		protected float error;
		protected float previousError;
		private float p;
		private float i;
		private float d;

		private float easeInTime;
		private bool isInitialRun;

		/// <summary>
		/// Off by default, so UpdateParameters does nothing until this is enabled.
		/// </summary>
		private bool _enableParameterUpdates = false;
		private AdvancedPIDControllerDefinition advancedParameters;

		private PIDControllerDefinition parameters;
		private float targetValue;
		private bool _enableTargetValueOverride;
		private float targetValueOverride;
		private float currentValue;
		private float output;
		private float initialOutput;
		private bool _enableOutputSmoothing = false;
	}
}
