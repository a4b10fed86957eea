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
    /// Loading the model files, sounds and saved state, replay key frames, and the last reset
    /// location kept by the runway core service.
    /// </summary>
    public partial class UserAircraft
    {
        /// <summary>
        /// Fuel is read after the model is loaded.
        /// </summary>
        partial void LoadSavedState(bool loadInternalSounds) {
            this.loadInternalSounds = loadInternalSounds;

            // loadSave may be null; a null fuel value is passed on to GetStartingFuel.
            GetStartingFuel(loadSave?.Fuel);

            // Set only after the model and fuel are in place.
            loadingCompleted = true;
            // Flaps begin retracted, both the current angle and the requested one.
            currentFlapAngle = 0;
            RequestedFlapAngle = 0;
            meter1.RequestedVolume = 0;
            meter2.RequestedVolume = 0;
            meter3.RequestedVolume = 0;
            // The audio manager is disposed at the end of setup. Later code must not use it again
            // unless it is rebuilt.
            audioManager.Dispose();
        }

        private void ReplayManager_RecordKeyFrame(object sender, KeyFrameRecordEventArgs e) {
        }

        /// <summary>
        /// Trim effects are set up right after the base model loads, and before the model file is
        /// handled.
        /// </summary>
        partial void LoadModelFiles(AircraftDataModel dataModel) {
            SetupElevatorTrimEffect();
            SetupAileronTrimEffect();
            HandleModelFileRemoval(dataModel);

            // When models load independently, the scene meshes go back to the render container;
            // null entries and a null container are skipped.
            if (independentModelLoading) {
                sceneContainer?.ForEach(mesh => mesh?.Recycle(renderContainer));
            }
        }

        public Alvatec.InfiniteRunway.Coordinate LastResetLocation {
            // Writes straight through to the runway core service; this class keeps no copy.
            set => runwayCoreService.LastResetLocation = value;
        }
    }
}
