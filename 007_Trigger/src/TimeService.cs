/*
 * Keeps a clock value that a repeating coroutine refreshes from a web time source once the service
 * initializes. On each pass it downloads the page, pulls the quoted time attribute out with a
 * regex, converts that value from the Unix epoch and can convert it to local time. On failure it
 * can fall back to the device clock. Callers read Time or test a range with WithInDateTime.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using LitJson;
using Trigger;
using UnityEngine;
using UnityEngine.Networking;

public class TimeService : Service<TimeService>
{
	private const float DefaultTimeSyncInterval = 5f;

	[Header("Interval In Seconds"), Range(5, 60)]
	public float TimeSyncInterval = DefaultTimeSyncInterval;

	public const string TimeSyncUrl = @"http://nist.time.gov/actualtime.cgi?lzbc=siqm9b";

	public const string TimeDataRegex = "(?<=\\btime=\")[^\"]*";

	public bool DeviceTimeFallback = true;
	public bool UseDeviceTimeZone = true;

	public DateTime Time { get; private set; }

	public bool IsReady { get { return _running && Time != DateTime.MinValue; } }

	private bool _running;
	private bool _loggedFallbackWarning;

	protected override void InitService()
	{
		Time = DateTime.Now;
		StartCoroutine(DateTimeRequest());
	}

	private IEnumerator DateTimeRequest()
	{
		_running = true;

		while (_running)
		{
			var request = UnityWebRequest.Get(TimeSyncUrl);
			yield return request.Send();


			// On a network error the string stays null, and TryParse below also rejects null, so
			// both cases take the fallback branch.
			var timeString = request.isError ? null : Regex.Match(request.downloadHandler.text, TimeDataRegex).Value;
			long epochMiliseconds;
			if (!request.isError && long.TryParse(timeString, out epochMiliseconds))
			{

				// The parsed count is divided by 1000 before being added as milliseconds: 1500000
				// becomes 1500.0, which is 1.5 seconds after the epoch.
				var preciseEpochMiliseconds = Convert.ToInt64(epochMiliseconds) / 1000.0;

				var epochTime = new DateTime(1970, 1, 1);

				Time = epochTime.AddMilliseconds(preciseEpochMiliseconds);

				if (UseDeviceTimeZone)
					Time = Time.ToLocalTime();

				Debug.Log("Synced to server time: " + Time);
			}
			else
			{
				// With fallback off, a failed pass leaves Time at its last value.
				if (DeviceTimeFallback)
				{
					Time = DateTime.Now;

					if (!_loggedFallbackWarning)
					{
						Debug.LogWarning("Error trying to sync time to URL, falling back onto local device time!");
						_loggedFallbackWarning = true;
					}
				}
			}

			yield return new WaitForSeconds(TimeSyncInterval);
		}
	}

	public bool WithInDateTime(DateTime start, DateTime end, bool includeBeforeTime = false)
	{
		// Half-open range: true when start <= Time < end. With includeBeforeTime set, only Time <
		// end is tested.
		return (includeBeforeTime || Time.Ticks >= start.Ticks) && Time.Ticks < end.Ticks;
	}
}
