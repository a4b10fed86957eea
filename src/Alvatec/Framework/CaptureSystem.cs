using ProtoBuf;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Capture quality.
    /// </summary>
    [ProtoContract]
    public enum CaptureQuality
    {
       /// <summary>
       /// These numeric values index the quality arrays in the platform code and are used by
       /// protobuf-net. Changing them, or adding a member without extending both arrays, breaks
       /// both.
       /// </summary>
       [ProtoEnum]
       Good = 0,
       
       [ProtoEnum]
       Better = 1,

       [ProtoEnum]
       Best = 2,
    }

    /// <summary>
    /// CaptureSystem component.
    /// </summary>
    public partial class CaptureSystem : GameComponent
    {
        /// <summary>
        /// Is capture supported by platform.
        /// </summary>
        public bool PlatformIsSupported
        {
            // screenCaptureFragment is created in Initialize, so reading this property earlier
            // throws NullReferenceException.
            get
            {
                return screenCaptureFragment.IsSupported;
            }
        }

        /// <summary>
        /// Is the platform capturing.
        /// </summary>
        public bool PlatformIsCapturing
        {
            get
            {
                return screenCaptureFragment.Recording;
            }
        }

        /// <summary>
        /// Is microphone enabled capture supported by platform.
        /// </summary>
        public bool PlatformIsMicrophoneEnabled
        {
            get
            {
                return screenCaptureFragment.IsMicrophoneEnabled;
            }
        }

        public string FileNameWithoutExtension { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Alvatec.Framework.CaptureSystem"/> class.
        /// </summary>
        public CaptureSystem(Game game, string fileNameWithoutExtension = "Capture")
            : base(game)
        {
            FileNameWithoutExtension = fileNameWithoutExtension;
        }

        /// <summary>
        /// Is capture supported.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                return PlatformIsSupported;
            }
        }

        /// <summary>
        /// Is capturing.
        /// </summary>
        public bool IsCapturing
        {
            get
            {
                return PlatformIsCapturing;
            }
        }

        /// <summary>
        /// Is microphone enabled capture supported.
        /// </summary>
        public bool IsMicrophoneEnabled
        {
            get
            {
                return PlatformIsMicrophoneEnabled;
            }
        }

        /// <summary>
        /// Xna Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The fragment is created here rather than in the constructor.
            PlatformInitialize();
        }

        /// <summary>
        /// Begins the capture.
        /// </summary>
        /// <param name="microphoneEnabled">Capture audio.</param>
        /// <param name="quality">Quality.</param>
        /// <param name="videoFrameRate">Video frame rate.</param>
        /// <param name="captureRate">Capture rate.</param>
        public void BeginCapture(
            bool microphoneEnabled = false, 
            CaptureQuality quality = CaptureQuality.Best, 
            int videoFrameRate = 30, 
            float captureRate = 30f)
        {
            // IsCapturing becomes true only after the user grants capture and the recorder starts,
            // not when BeginCapture returns.
            if (IsCapturing)
            {
                return;
            }

            PlatformBeginCapture(microphoneEnabled, quality, videoFrameRate, captureRate);
        }

        /// <summary>
        /// Ends the capture.
        /// </summary>
        public void EndCapture()
        {
            if (!IsCapturing)
            {
                return;
            }

            PlatformEndCapture();
        }
    }
}
