/*
 * Drives recording and replay of a flight through PlayState. StartSession creates a
 * RecordedSession and switches to Record, after which Update adds a key frame each time 0.1 s of
 * frame time has built up. Play switches to Replay: Update advances ProgressPercentage by the
 * replay speed, and SetProgress places the aircraft between the two frames around that point. Stop
 * discards the frames after the current one and returns to Record, so the flight resumes from
 * there. Events report play-state, pause and frame changes, and RecordKeyFrame lets listeners fill
 * each new frame.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alvatec.InfiniteRunway
{
    public class ReplayManager
	{
		#region Private properties

		/// <summary>
		/// Milliseconds since StartSession, stamped onto each recorded frame.
		/// </summary>
		long currentTime;

		float deltaTime;
		PlayState playState = PlayState.Disabled;
		RecordedSession currentSession;
		FlightKeyFrame previousKeyFrame, nextKeyFrame, workingKeyFrame;
        const float UpdateInterval = 0.1f;
		/// <summary>
		/// Seconds built up since the last recorded frame.
		/// </summary>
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
            // CurrentKeyFrame is the earlier of the two frames being interpolated, and
            // NextKeyFrame is the later one.
            get { return previousKeyFrame; }
            set
            {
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
		/// Seeking uses seekSpeed; otherwise playSpeed is used.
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
            playSpeed = 1;
            seekSpeed = 1;
        }

        public void Destroy()
        {
        }
        /// <summary>
        /// A flight starts its recording: key frames from now on.
        /// </summary>
        public void StartSession()
        {
			IsPaused = false;
			// The session is created with this manager so that AddKeyFrame can raise
			// RecordKeyFrame through it.
			currentSession = new RecordedSession(this);
			currentTime = 0;
			time = 0;
			PlayState = PlayState.Record;
			PlayStateChanged?.Invoke(this, EventArgs.Empty);
        }
        private void Aircraft_AircraftPositionReset(object sender, EventArgs e)
        {
        }
        public void ResetRecording()
		{
        }
        /// <summary>
        /// While the flight records, a key frame every UpdateInterval; while it replays, the
        /// aircraft stands on the frames at the progress, which runs on at the replay speed unless
        /// paused, and the replay pauses at its end.
        /// </summary>
        public void Update(float dt)
        {
            deltaTime = dt;
            if (currentSession == null || InfiniteRunwayCore.Instance.Aircraft == null)
                return;
            if (playState == PlayState.Record)
            {
                time += dt;
                if (time < UpdateInterval)
                    return;
                // The whole built-up time is added, not just 0.1 s. For example, two frames of
                // 0.06 s give 0.12, so currentTime grows by 120 ms, and the count restarts from
                // zero.
                currentTime += (long)(time * 1000);
                time = 0;
                currentSession.AddKeyFrame(currentTime);
            }
            else if (playState == PlayState.Replay)
            {
                float progress = progressPercentage;
                if (!isPaused)
                    progress += dt * FinalReplaySpeed / ((currentSession.KeyFrames.Count - 1) * UpdateInterval);
                // Reaching 1 while playing pauses at the end. While paused, progress stays put but
                // the aircraft is still placed again every frame.
                SetProgress(progress, !isPaused && progress >= 1f);
            }
        }

        void SetKeyFrame(int index)
        {
            var keyFrames = currentSession.KeyFrames;
            currentIndex = index;
            previousKeyFrame = keyFrames[index];
            // The next frame is clamped to the last, so at the final frame both frames are the
            // same and the aircraft holds still.
            nextKeyFrame = keyFrames[Math.Min(index + 1, keyFrames.Count - 1)];
            CurrentKeyFrameChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The replay goes to that share of the recording (0 to 1): the aircraft stands between the
        /// two frames about it.
        /// </summary>
        internal void SetProgress(float percentage, bool pausePlayback)
        {
            ProgressPercentage = MathHelper.Clamp(percentage, 0f, 1f);
            // For example, 11 frames at 0.37 give position 3.7, frames 3 and 4, and a ratio of
            // 0.7; clamping keeps 1 at the last frame.
            float position = ProgressPercentage * (currentSession.KeyFrames.Count - 1);
            SetKeyFrame((int)position);
            keyFrameRatio = position - currentIndex;
            SavedAircraftState from = previousKeyFrame.AircraftState, to = nextKeyFrame.AircraftState;
            MatrixD transform = from.Transformation;
            // Only the translation is interpolated; orientation comes from the earlier frame.
            transform.Translation = Vector3D.Lerp(from.Transformation.Translation, to.Transformation.Translation, keyFrameRatio);
            // The second argument is the earlier frame's forward direction scaled by its ground
            // speed.
            InfiniteRunwayCore.Instance.Aircraft.SetAircraftPosition(transform, transform.Forward * from.GroundSpeed, Vector3.Zero, false);
            if (pausePlayback)
                Pause();
        }

        /// <summary>
        /// The flight so far plays back from that share of it, in place of the flight.
        /// </summary>
        internal void Play(float p)
        {
            // A replay needs at least two frames, because progress divides by Count - 1 and
            // interpolates between a pair.
            if (currentSession == null || currentSession.KeyFrames.Count < 2)
                return;
            PlayState = PlayState.Replay;
            PlayStateChanged?.Invoke(this, EventArgs.Empty);
            // The replay is unpaused before SetProgress is called with pausePlayback false, so
            // Play(1) does not pause at once; the next Update reaches 1 and pauses it.
            ResumePlay();
            SetProgress(p, false);
        }

        internal void ResumePlay()
        {
            IsPaused = false;
            PlaybackStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The flight goes on from the frame the replay stands on; the frames after it go.
        /// </summary>
        internal void Stop()
        {
            if (playState != PlayState.Replay)
                return;
            // Frames up to the current one are kept, so recording appends after where the replay
            // stood. currentTime keeps its value, so new frame times continue from the latest
            // recorded time.
            currentSession.RemoveKeys(currentIndex + 1);
            PlayState = PlayState.Record;
            PlayStateChanged?.Invoke(this, EventArgs.Empty);
        }

		public float ProgressPercentage { get => progressPercentage; set => progressPercentage = value; }

		public float KeyFrameRatio { set => keyFrameRatio = value; }

		#region KeyFrame Recording

		internal void OnRecordKeyFrame(FlightKeyFrame keyFrame)
        {
			RecordKeyFrame?.Invoke(this, new KeyFrameRecordEventArgs(keyFrame));
        }

        #endregion
        internal void Pause()
        {
            IsPaused = true;
            PlaybackStateChanged?.Invoke(this, EventArgs.Empty);
        } 

        /// <summary>
        /// Halves the replay speed, down to an eighth.
        /// </summary>
        internal void DecreaseReplaySpeed()
        {
            // For example, 1 becomes 0.5, then 0.25, then 0.125, and stays there.
            PlaySpeed = Math.Max(0.125f, playSpeed / 2);
        } 

        /// <summary>
        /// Doubles the replay speed, up to eight times.
        /// </summary>
        internal void IncreaseReplaySpeed()
        {
            // For example, 1 becomes 2, then 4, then 8, and stays there.
            PlaySpeed = Math.Min(8f, playSpeed * 2);
        } 

		public int TotalSize { set => totalSize = value; }
		#endregion
	}
}
