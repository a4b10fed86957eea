/*
 * Records the game's screen on Android into an MP4 file in the public Movies folder. The
 * component's platform methods forward to a private Fragment that PlatformInitialize attaches to
 * the game activity, so PlatformInitialize must run before any begin or end call. Starting a
 * capture stores the settings and asks the user for screen-capture consent. The consent result
 * comes back in OnActivityResult, goes through runtime permissions on newer Android, and then
 * startScreenCapture configures the recorder and mirrors the screen into it. Stopping, or the
 * activity pausing, tears the recorder down and asks the media scanner to index the file.
 */
using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Display;
using Android.Media;
using Android.Media.Projection;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// CaptureSystem component.
    /// </summary>
    public partial class CaptureSystem : GameComponent
    {
        /// <summary>
        /// Created in PlatformInitialize; the Platform methods and the shared-file properties read
        /// it without a null check.
        /// </summary>
        private ScreenCaptureFragment screenCaptureFragment;

        public void PlatformInitialize()
        {
            screenCaptureFragment = new ScreenCaptureFragment(Game, FileNameWithoutExtension);

            // Attaching the fragment lets it receive lifecycle, activity-result and
            // permission-result callbacks from the game activity. Commit runs asynchronously, so
            // the fragment's OnCreate, which sets up its recorder, happens after this method
            // returns.
            var transaction = Game.Activity.FragmentManager.BeginTransaction();
            transaction.Add(screenCaptureFragment, "ScreenCaptureFragment");
            transaction.Commit();
        }

        public void PlatformBeginCapture(
            bool microphoneEnabled, 
            CaptureQuality quality, 
            int videoFrameRate,
            float captureRate)
        {
            screenCaptureFragment.StartRecording(microphoneEnabled, quality, videoFrameRate, captureRate);
        }

        public void PlatformEndCapture()
        {
            screenCaptureFragment.StopRecording();
        }

        /// <summary>
        /// Lifecycle-aware holder of the projection, recorder and virtual display; Recording is
        /// true only between a successful startScreenCapture and StopRecording.
        /// </summary>
        private class ScreenCaptureFragment : Fragment
        {
            /// <summary>
            /// Request codes let the result callbacks tell their own requests apart from any others
            /// routed through this fragment.
            /// </summary>
            private static readonly int PermissionRequestCode = 4242;
            private static readonly int ScreenCaptureIntentRequestCode = 42;

            private const int DialogTheme = 16974545;

            private MediaProjectionManager mediaProjectionManager;
            private MediaProjection mediaProjection;
            private MediaRecorder mediaRecorder;
            private VirtualDisplay virtualDisplay;
            private string fileNameWithoutExtension;
            private Game game;

            /// <summary>
            /// Settings saved by StartRecording and read later by startScreenCapture once consent
            /// and permissions arrive asynchronously.
            /// </summary>
            private CaptureQuality captureQuality;
            private bool microphoneEnabled;
            private int videoFrameRate;
            private float captureRate;

            private string outputFile;

            /// <summary>
            /// MediaProjection needs API level 21.
            /// </summary>
            public bool IsSupported => (int)Build.VERSION.SdkInt >= 21;
            public bool Recording { get; private set; }
            public bool IsMicrophoneEnabled { get; private set; }

            private readonly string[] Permissions =
            {
                Manifest.Permission.RecordAudio,
                Manifest.Permission.WriteExternalStorage,
            };

            /// <summary>
            /// Filled once in OnCreate, so the aspect ratio used for every later capture is the one
            /// from that moment's orientation.
            /// </summary>
            private DisplayMetrics displayMetrics = new DisplayMetrics();

            /// <summary>
            /// Indexed by the CaptureQuality value, like heights; both arrays need one entry per
            /// enum member (Good, Better, Best).
            /// </summary>
            private float[] bpp =
            {
                0.025f,
                0.050f,
                0.100f,
            };

            private int[] heights =
            {
                720, 
                720, 
                1080
            };

            public ScreenCaptureFragment(Game game, string fileNameWithoutExtension)
            {
                this.game = game;
                this.fileNameWithoutExtension = fileNameWithoutExtension;
            }

            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);

                // GetRealMetrics includes system decoration areas, giving the full physical screen
                // size.
                mediaProjectionManager = (MediaProjectionManager)Game.Activity.GetSystemService(Context.MediaProjectionService);
                mediaRecorder = new MediaRecorder();

                Game.Activity.WindowManager.DefaultDisplay.GetRealMetrics(displayMetrics);
            }

            public void StartRecording(
                bool microphoneEnabled, 
                CaptureQuality quality, 
                int videoFrameRate, 
                float captureRate)
            {
                // Below API 21, only a notice is shown and nothing is recorded.
                if (!IsSupported)
                {
                    var alertDialog = new AlertDialog.Builder(Game.Activity, DialogTheme);
                    alertDialog.SetTitle("Can't start video capture");
                    alertDialog.SetMessage("Video capture requires Android 5.0 (Lollipop) and up");

                    alertDialog.Show();

                    return;
                }

                // A second start while recording is ignored, so the saved settings are not
                // overwritten mid-capture.
                if (Recording)
                {
                    return;
                }

                var intent = mediaProjectionManager.CreateScreenCaptureIntent();
                captureQuality = quality;
                this.microphoneEnabled = microphoneEnabled;
                this.videoFrameRate = videoFrameRate;
                this.captureRate = captureRate;
                // Shows the system consent prompt; recording continues only if OnActivityResult
                // receives an OK result.
                StartActivityForResult(intent, ScreenCaptureIntentRequestCode);
            }

            /// <summary>
            /// Leaving the app ends the capture, so the file is finalized before the activity may
            /// be stopped.
            /// </summary>
            public override void OnPause()
            {
                StopRecording();
                base.OnPause();
            }

            public void StopRecording()
            {
                if (!Recording)
                {
                    return;
                }

                // The projection is stopped first so no more frames reach the recorder; Stop
                // finalizes the MP4, and Reset returns the recorder to its initial state so
                // startScreenCapture can configure it again.
                mediaProjection.Stop();
                mediaProjection.Dispose();
                mediaRecorder.Stop();
                mediaRecorder.Reset();

                virtualDisplay.Dispose();
                Recording = false;
                IsMicrophoneEnabled = false;

                // The scan broadcast makes the new file visible to gallery and media apps.
                var intent = new Intent(Intent.ActionMediaScannerScanFile);
                var uri = Android.Net.Uri.FromFile(new Java.IO.File(outputFile));
                intent.SetData(uri);
                Game.Activity.SendBroadcast(intent);
            }

            public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // A declined prompt or an unrelated request code leaves everything untouched and
                // Recording false.
                if (requestCode == ScreenCaptureIntentRequestCode && (int)resultCode == (int)Result.Ok)
                {
                    mediaProjection = mediaProjectionManager.GetMediaProjection((int)resultCode, data);
                    // Before API 23, permissions are granted at install time, so capture starts
                    // directly.
                    if ((int)Build.VERSION.SdkInt < 23)
                    {
                        startScreenCapture();
                    }
                    else
                    {
                        requestPermissions();
                    }
                }
            }

            private void requestPermissions()
            {
                if (Activity.CheckSelfPermission(Permissions[0]) != Permission.Granted
                || Activity.CheckSelfPermission(Permissions[1]) != Permission.Granted)
                {
                    // If the user has denied before, an explanation is shown first; its Cancel
                    // button leaves capture unstarted.
                    if (Activity.ShouldShowRequestPermissionRationale(Permissions[0])
                    || Activity.ShouldShowRequestPermissionRationale(Permissions[1]))
                    {
                        var alertDialog = new AlertDialog.Builder(Game.Activity, DialogTheme);
                        alertDialog.SetTitle("Permissions Needed");
                        alertDialog.SetMessage("Audio recording and external storage permission are necessary for screen recording to work.");
                        alertDialog.SetNegativeButton("Cancel", (sender, args) => { });
                        alertDialog.SetPositiveButton("Ok", (sender, args) =>
                        {
                            RequestPermissions(Permissions, PermissionRequestCode);
                        });

                        alertDialog.Show();
                    }
                    else
                    {
                        RequestPermissions(Permissions, PermissionRequestCode);
                    }
                }
                else
                {
                    startScreenCapture();
                }
            }

            public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
            {
                if (requestCode == PermissionRequestCode)
                {
                    var allPermissionsGranted = true;

                    // All results are ANDed together, so a single denied permission blocks the
                    // capture.
                    for (var i = 0; i < grantResults.Length; ++i)
                    {
                        allPermissionsGranted &= (grantResults[i] == Permission.Granted);
                    }

                    if (allPermissionsGranted)
                    {
                        startScreenCapture();
                    }
                    else
                    {
                        var alertDialog = new AlertDialog.Builder(Activity, DialogTheme);
                        alertDialog.SetTitle("Permissions Denied");
                        alertDialog.SetMessage("Audio recording and external storage permission are necessary for screen recording to work.");
                        alertDialog.Show();
                    }
                }
            }

            private void startScreenCapture()
            {
                try
                {
                    // MediaRecorder needs its sources set before the output format, and the format
                    // before the encoders and sizes; reordering these calls makes the recorder
                    // throw.
                    mediaRecorder.SetVideoSource(VideoSource.Surface);

                    if (microphoneEnabled)
                    {
                        mediaRecorder.SetAudioSource(AudioSource.Mic);
                    }
                    mediaRecorder.SetOutputFormat(OutputFormat.Mpeg4);
                    mediaRecorder.SetVideoEncoder(VideoEncoder.H264);

                    // The height is fixed per quality and the width follows the screen's aspect
                    // ratio. With Best on a 1080 by 2340 portrait screen, height is 1080 and width
                    // is 1080 * 1080 / 2340 = 498.46, truncated to 498.
                    var height = heights[(int)captureQuality];
                    var width = (int)((float)height * displayMetrics.WidthPixels / displayMetrics.HeightPixels);
                    // Continuing that example at 30 fps: 0.1 * 498 * 1080 * 30 = 1,613,520. With
                    // Good at 720, width is 332 and the bitrate is 0.025 * 332 * 720 * 30 =
                    // 179,280.
                    var videoBitrate = (int)(bpp[(int)captureQuality] * width * height * videoFrameRate);

                    mediaRecorder.SetVideoEncodingBitRate(videoBitrate);
                    mediaRecorder.SetVideoFrameRate(videoFrameRate);
                    mediaRecorder.SetVideoSize(width, height);
                    
                    // A differing capture rate records time-lapse. For example, captureRate 10
                    // with videoFrameRate 30 samples 10 frames a second and plays them back three
                    // times as fast.
                    if (captureRate != videoFrameRate)
                    {
                        mediaRecorder.SetCaptureRate(captureRate);
                    }

                    if (microphoneEnabled)
                    {
                        mediaRecorder.SetAudioEncoder(AudioEncoder.Default);
                    }

                    var outputDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryMovies).AbsolutePath;
                    if (!Directory.Exists(outputDirectory))
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }

                    // The timestamp suffix, to the second, gives each capture a separate file
                    // name.
                    outputFile = Path.Combine(outputDirectory, $"{fileNameWithoutExtension}_{DateTime.Now.ToString("yyyyMMddHHmmss")}.mp4");

                    mediaRecorder.SetOutputFile(outputFile);
                    // Prepare must come before reading mediaRecorder.Surface below, because the
                    // surface input only exists after preparation.
                    mediaRecorder.Prepare();

                    // The virtual display renders the screen at the recording size straight into
                    // the recorder's input surface.
                    virtualDisplay = mediaProjection.CreateVirtualDisplay(
                        "ScreenCaptureFragment",
                        width, 
                        height,
                        (int)displayMetrics.DensityDpi,
                        DisplayFlags.None,
                        mediaRecorder.Surface,
                        null,
                        null);

                    mediaRecorder.Start();

                    Recording = true;
                }
                catch (Exception)
                {
                    // On any failure, the recorder is reset for reuse and the projection is
                    // released; Recording stays false, so StopRecording does nothing afterwards.
                    mediaRecorder.Reset();
                    mediaProjection.Stop();
                    mediaProjection.Dispose();

                    var alertDialog = new AlertDialog.Builder(Game.Activity, DialogTheme);
                    alertDialog.SetTitle("Can't start video capture");
                    alertDialog.SetMessage("Your device is currently not supported.");

                    alertDialog.Show();
                }
            }
        }
    }
}
