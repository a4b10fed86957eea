using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Physics;
using Alvatec.Framework;
using System.ComponentModel;
using Alvatec.Physics.Articulation;
using Alvatec.Physics.Wings;
using Alvatec.InfiniteRunway.Models;
using Alvatec.Physics.Readers;
using Alvatec.Core;
using Alvatec.RenleLix.Core;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The wings, whose sections give the aircraft its lift and drag.
    /// </summary>
    public partial class UserAircraft
    {
        private Wing[] wings;

        public Wing[] Wings { get { return wings; } set { wings = value; } }
    }
}
