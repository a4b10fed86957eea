/*
 * Pairs an ATCRule with a float multiplier and exposes a read-only FlightValue. Rule and
 * Multiplier are plain field-backed properties with NoInlining setters.
 */
using Alvatec.InfiniteRunway.Cloud;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway {
    public class RuleViolationInstance {
        private ATCRule rule;
        private float multiplier;

        public ATCRule Rule {
            get => rule;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => rule = value;
        }

        public float Multiplier {
            get => multiplier;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => multiplier = value;
        }

        /// <summary>
        /// A get-only auto-property, which can be assigned only in a constructor or initializer of
        /// this class.
        /// </summary>
        public float FlightValue { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    }
}
