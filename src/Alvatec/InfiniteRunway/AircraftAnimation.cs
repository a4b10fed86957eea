/*
 * Pairs an aircraft's animation bundle with a definitions object that can only be set; assigning
 * null definitions throws ArgumentNullException.
 */
using System;
using Alvatec.Graphics;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway {
    public class AircraftAnimation {
        private AnimationDefinitions definition;

        public AnimationBundle Animation { get; set; }

        public AnimationDefinitions Definition {
            set {
                this.definition = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
    }
}
