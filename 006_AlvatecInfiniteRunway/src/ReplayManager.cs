using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Drives recording and playback of flight key frames.
    /// </summary>
    public class ReplayManager
	{
		#region Private properties

		long currentTime;

		float deltaTime;
		PlayState playState = PlayState.Disabled;
		RecordedSession currentSession;
		FlightKeyFrame previousKeyFrame, nextKeyFrame, workingKeyFrame;
        /// <summary>
        /// The UpdateInterval constant is 0.1 seconds.
        /// </summary>
        const float UpdateInterval = 0.1f;
		float time;

		protected bool autoPlay;
        int currentIndex = 0;
        bool isPaused;
        float seekSpeed, playSpeed;
        bool isSeeking;
        Stopwatch recordWatch, replayWatch;
        List<bool> axisOverrideState;

		float progressPercentage, keyFrameRatio;
		int totalSize;

		#endregion

		#region Public properties
		public long CurrentTime { set { currentTime = value; } }
		public float DeltaTime => deltaTime;

		#endregion

		public event EventHandler<KeyFrameRecordEventArgs> RecordKeyFrame;
		public event EventHandler PlaybackStateChanged;
		public event EventHandler PlayStateChanged;
		public event EventHandler CurrentKeyFrameChanged;
        public PlayState PlayState
        {
            get { return playState; }
            set
            {
                playState = value;
            }
        }

        public RecordedSession CurrentSession { set { currentSession = value; } }

        public FlightKeyFrame CurrentKeyFrame
        {
            get { return previousKeyFrame; }
            set
            {
                // Setting CurrentKeyFrame stores the value as the previous key frame. The
                // "current" frame here is the start of the interval.
                previousKeyFrame = value;
            }
        }

        public FlightKeyFrame NextKeyFrame
        {
            get { return nextKeyFrame; }
            set
            {
                nextKeyFrame = value;
            }
        }

        public int CurrentIndex {set => currentIndex = value; }

        public bool IsPaused
        {
            get
            {
                return isPaused;
            }
            set
            {
                isPaused = value;
            }
        }

        public float SeekSpeed { get => seekSpeed; set => seekSpeed = value; }
		public float PlaySpeed { get => playSpeed; set => playSpeed = value; }
		/// <summary>
		/// While seeking, the seek speed is used instead of the play speed.
		/// </summary>
		public float FinalReplaySpeed => isSeeking ? seekSpeed : playSpeed;

		public bool Disabled
		{
			set
			{
			}
		}

		#region Inherited methods

		internal void PauseRecording()
        {
        } 

        public ReplayManager()
        {
        }

        public void Destroy()
        {
        }
        public void StartSession()
        {
			// Starting a session always clears the pause.
			IsPaused = false;
        }
        private void Aircraft_AircraftPositionReset(object sender, EventArgs e)
        {
        }
        public void ResetRecording()
		{
        }
        public void Update(float dt)
        {
        }

        void SetKeyFrame(int index)
        {
        }
        internal void SetProgress(float percentage, bool pausePlayback)
        {
        }
        internal void Play(float p)
        {
        }
        internal void ResumePlay()
        {
        }
        internal void Stop()
        {
        }

		public float ProgressPercentage { get => progressPercentage; set => progressPercentage = value; }

		public float KeyFrameRatio { set => keyFrameRatio = value; }

		#region KeyFrame Recording

		/// <summary>
		/// Key frames are handed to RecordKeyFrame subscribers. With none attached, the frame is
		/// dropped.
		/// </summary>
		internal void OnRecordKeyFrame(FlightKeyFrame keyFrame)
        {
			RecordKeyFrame?.Invoke(this, new KeyFrameRecordEventArgs(keyFrame));
        }

        #endregion
        internal void Pause()
        {
        } 

        internal void DecreaseReplaySpeed()
        {
        } 
        internal void IncreaseReplaySpeed()
        {
        } 

		public int TotalSize { set => totalSize = value; }
		#endregion
	}
}
