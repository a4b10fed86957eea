using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Scripting;
using Microsoft.Xna.Framework.Input;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Base class for all RenleLix scripts.
    /// </summary>
    public abstract class RenleLixScript : Script
    {
        bool availableInTrial;
        MissionType missionType;
        /// <summary>
        /// Only Icon reads this; Icon returns null while the field is unassigned.
        /// </summary>
        Texture2D icon;
        /// <summary>
        /// Stored exactly as given, with no check for null or empty; per IconPath it is relative to
        /// the ScriptingAssemblies folder.
        /// </summary>
        string iconPath;

        /// <summary>
        /// Gets the situation related to the script
        /// </summary>
        /// <value>The situation.</value>
        public abstract SituationStartLocation Situation { get; }

        /// <summary>
        /// Sets the packages that the player should have to be able to play this scenario.
        /// </summary>
        /// <value>The required packages.</value>
        public Guid[] RequiredPackages
        {
            set
            {
            }
        }

        /// <summary>
        /// Sets the unique identifier of the scenario.
        /// </summary>
        /// <value>The Id of the mission.</value>
        public Guid MissionID
        {
            set
            {
            }
        }

        /// <summary>
        /// The aircraft may fly after this mission is
        /// completed.
        /// </summary>
        /// <value><c>true</c> if available in trial; otherwise, <c>false</c>.</value>
        public bool AvailableInTrial
        {
            set {}
        }

        /// <summary>
        /// Sets the default aircraft used by this scenario.
        /// </summary>
        /// <value>The aircraft I.</value>
        public Guid AircraftID
        {
            set { /* Ignored */ }
        }

        /// <summary>
        /// Sets the type of mission.
        /// </summary>
        /// <value>The type of the mission.</value>
        public MissionType MissionType
        {
            set {
            }
        }

        /// <summary>
        /// Gets the icon that represents this scenario in the menu.
        /// </summary>
        /// <value>The icon.</value>
        public Texture2D Icon { get { return icon; } }

        /// <summary>
        /// Sets the path relative to the ScriptingAssemblies folder
        /// for the icon that represents this scenario.
        /// </summary>
        /// <value>The icon path.</value>
        public string IconPath { set { iconPath = value; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenleLixScript"/> class.
        /// </summary>
        public RenleLixScript()
        {
        }

        /// <summary>
        /// Disables the autopilot.
        /// </summary>
        protected void DisableAutopilot()
        {
        }

        /// <summary>
        /// Sets the start position of the player
        /// </summary>
        public override void SetStartPosition()
        {
        }

        /// <summary>
        /// Shows a message on the user interface.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="timeout">The number of seconds to show the message for.</param>
        protected void ShowMessage(string message, float timeout)
        {
            
        }

        /// <summary>
        /// Resets the weather to CAVOK
        /// </summary>
        protected void ResetWeather()
        {
        }
    }
}
