using System;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.LocalAPI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A client of another game's local API. Nothing connects it yet, so it receives no manifest and
    /// no states, and its events are not raised.
    /// </summary>
    public class RenleLixAPIClient
    {
        public event EventHandler ManifestReceived;

        public event EventHandler StateReceived;

        /// <summary>
        /// The add-on runways the other side offers.
        /// </summary>
        public APIManifest Manifest { get; } = new APIManifest();

        /// <summary>
        /// The flight recordings the other side holds.
        /// </summary>
        public DataRecordDocument DataRecordDocument { get; } = new DataRecordDocument();

        /// <summary>
        /// Receives nothing while unconnected.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Applies the received states; there are none while unconnected.
        /// </summary>
        public void ApplyState()
        {
        }
    }
}
