/*
 * Capture session calls that do no work and report success: every bool method returns true, the
 * session length is zero, and StopRecording calls its handler at once with zero.
 */
using System;


namespace Trigger.Native
{
	internal static class NativeCapture
	{
		public static bool StartSession(string outputPath, IntPtr texturePtr, int width, int height)
		{
			return true;
		}

		public static bool StartRecording()
		{
			return true;
		}

		public static void StopRecording(Action<float> completionHandler)
		{
			completionHandler(0.0f);
		}

		public static bool EndSession()
		{
			return true;
		}

		public static bool RecordFrame()
		{
			return true;
		}

		public static float GetSessionLength()
		{
			return 0.0f;
		}
	}
}
