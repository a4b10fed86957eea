using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Alvatec.Framework;
using Alvatec.PRIRETRO;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#if __ANDROID__
using Alvatec.RenleLix.Android.Core;
#endif
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft's visual models, one per level of detail.
    /// </summary>
    public partial class AircraftBase
    {
        private AircraftModel aircraftModel;

        /// <summary>
        /// Gets or sets the current aircraft model
        /// </summary>
        /// <value>The current model.</value>
        public AircraftModel CurrentModel
        {
            get { return aircraftModel; }
            set
            {
                if (aircraftModel == value)
                    return;

                aircraftModel = value;
            }
        }

        private AircraftModel[] _models;

        public AircraftModel[] Models
        {
            get { return _models; }
            private set{ _models = value; }
        }
    }
}
