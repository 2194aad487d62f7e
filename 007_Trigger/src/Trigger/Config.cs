/*
 * Gathers app-wide settings in one static class: data set and resource bundle names, target-name
 * tables, timing values for tracking, downloads and video capture, share texts, Android permission
 * strings and a layer name to index map. Most members are compile-time constants. The static
 * readonly tables are built once, when the class is first used. The computed properties read
 * Application on every access, so they follow the current frame rate, reachability and cache path.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Trigger
{	
	public static class Config {
		public const string DefaultLanguage = "en";

		public const int ReferenceWidth = 750;
		public const int ReferenceHeight = 1334;

		public const int InRoomReferenceWidth = 640;
		public const int InRoomReferenceHeight = 1136;

		public const int HeaderHeight = 128;


		public const string VuforiaAppLicenseKey = "YOUR_VUFORIA_LICENSE_KEY";
		public const string BuiltinDataSetName = "fenlalor_rennezo_db";
		public const string InRoomDataSetName = "fenlalor_rennezo_inroom_db";
		public const string FFResourceBundle = "solvibex_assets";
		public const string GMResourceBundle = "exploretheforce_assets";

		public const string Dalradex_DataSetName = "fenlalor_rennezo_dalradex_db";
		public const string DalradexResourceBundle = "dalradex_assets";

		// MAKE SURE THESE ARE KEPT IN SYNC
		public static readonly string[] BuiltinTargetNames = new string[] { "target_poster_app", "target_poster_movie", "target_poster_rogueone", "target_poster_rogueone_bluray" };
		public static readonly string InRoomEntryTargetName = "target_inroom_start";
		/// <summary>
		/// Several names map to the same Droid value, for example three names to Droid.Exit. Adding
		/// a key that is already present makes the collection initializer throw when the class is
		/// first used.
		/// </summary>
		public static readonly Dictionary<string, int> InRoomTargetNames = new Dictionary<string, int> {
			{ "target_inroom_start", Droid.Entry },
			{ "scan-inroom-1-alt", Droid.Entry },

			{ "scan-inroom-2", Droid.Obstacle },

			{ "scan-inroom-3", Droid.Direction },

			{ "scan-inroom-4", Droid.Interior },
            { "scan-inroom-4-alt", Droid.Interior },
            { "scan-star-tours-night", Droid.Interior },
            { "scan-inroom-5", Droid.Exterior },

			{ "scan-inrrom-6", Droid.Exit },
			{ "scan-inroom-6-alt", Droid.Exit },
			{ "scan-inroom-6-temp", Droid.Exit }
		};

		public const float TrackingTimeout = 5f; // how long without detecting an individual target before triggering tracking lost
		public const float TrackingSuppress = 2f; // how long after losing tracking before new tracking events are detected

		public const string DalradexEndCardTrailerPath = "movies/Ep8Trailer.mp4";

		public static readonly string InRoomSceneName = "in-room";
		public static readonly string PhotoBoothSceneName = "photobooth";
    	public const float DalradexSocialExperienceDuration = 8.2f;

		public const int SharePhotoQuality = 100;
		public const string SharePhotoCaption = "From the Star Wars app";
		public const string ShareVideoCaption = "From the Star Wars app";
		public const string SharePosterCaption = "Scan this image to unlock the Star Wars Augmented Reality experience.";

		public const float JsonReadTimeout = 2f;

		/// <summary>
		/// Begins and ends with '/', so it fits string concatenation. Passed to Path.Combine as a
		/// later argument, the leading slash would discard the base path.
		/// </summary>
		public const string LocalizationFolder = "/datafiles/localization/";

		public const string Android_CameraPermission = "android.permission.CAMERA";
		public const string Android_WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";

		public const int HighCaptureFps = 30;
		public const int LowCaptureFps = 15;

		public const int HighCaptureResolution = 720;
		public const int LowCaptureResolution = 360;

		/// <summary>
		/// A static field rather than a const, so it can be reassigned at runtime.
		/// </summary>
		public static string ServerPath = "http://assets.example/app/1.0.4/";
		public const float ProgressMeasureIncrements = 1f;
		public const float DownloadTimeoutDataFiles = 10f;

		public const float CaptureVideoMinLength = 1f;
		public const float CaptureVideoMaxLength = 15f;
		public const float CaptureVideoActionDelay = 1.5f;

		/// <summary>
		/// targetFrameRate cancels out, leaving 1 / CaptureVideoFps. With targetFrameRate 60, 60 /
		/// 30 / 60 ≈ 0.033 s, one frame interval at the capture rate.
		/// </summary>
		public static float CaptureVideoDelay { get {return (float)Application.targetFrameRate / (float)CaptureVideoFps / Application.targetFrameRate; } }
		/// <summary>
		/// Fixed to the high settings, so capture runs at 30 fps and resolution 720.
		/// </summary>
		public static int CaptureVideoFps { get { return HighCaptureFps; } }
		public static int CaptureResolution { get { return HighCaptureResolution; } }

		/// <summary>
		/// Reports only reachability by carrier or local network; it does not prove that a server
		/// responds.
		/// </summary>
		public static bool IsConnected { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

		/// <summary>
		/// Indices 3, 6 and 7 have no entry. Reading a name that is not listed through the indexer
		/// throws KeyNotFoundException.
		/// </summary>
		public static readonly Dictionary<string, int> LayerNamesToIndices = new Dictionary<string, int> {{ "Default", 0 },
			{ "TransparentFX", 1 },
			{ "Ignore Raycast", 2 },
			{ "Water", 4 },
			{ "UI", 5 },
			{ "World UI", 8 },
			{ "Video", 9},
			{ "panel-portrait", 10 },
			{ "panel-message", 11},
			{ "panel-wayfinder", 12 },
			{ "panel-story-img", 13 },
			{ "panel-tray-wayfinder", 14},
			{ "ui-foreground", 15 },
			{ "panel-popup", 16 },
			{ "panel-tray-wayfinder-big", 17 },
			{ "ui-loading", 18 },
			{ "message-text", 19},
			{ "panel-congrats", 20},
			{ "rebel-logo", 21}
		};


		/// <summary>
		/// Recomputed on each access with a fixed file name in the temporary cache, so every
		/// capture uses the same path.
		/// </summary>
		public static string CaptureVideoPath { get { return Path.Combine(Application.temporaryCachePath, "RenneZoAR.mov"); } }
		public static string CaptureVideoPlaybackPath { get { return "file://" + CaptureVideoPath; } }
	}
}
