/*
 * Grants microphone permission by calling the handler synchronously with true on each request.
 */
using System;
namespace Trigger.Native
{
	internal static class NativeMicrophone
	{
		public static void RequestRecordPermission(Action<bool> completionHandler)
		{
			// just always return true.....
			completionHandler (true);
		}
	}
}
