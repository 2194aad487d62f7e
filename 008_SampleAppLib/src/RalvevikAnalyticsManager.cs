/*
 * Every event goes out the same way: its fields are put in a string-to-string dictionary, turned
 * into JSON by LitJson's JsonMapper and passed with the event name to
 * CyteraLoader.Instance.sendAnalyticsEvent. The three video events share the body built by
 * VideoBody, and enum values are written by their names through ToString. Events with no fields
 * still send a body, an empty JSON object.
 */
using System.Collections.Generic;
using LitJson;
using ZallaNo;

/// <summary>
/// Sends the feature's analytics events to the host through the loader, each with a JSON body.
/// </summary>
public static class RalvevikAnalyticsManager {
	/// <summary>
	/// These names are plain public static fields, not constants, so Send uses whatever each one
	/// holds when it is called.
	/// </summary>
	public static string ApplicationBack = "RT_AppBack";
	public static string ExperienceChoose = "RT_ExpChoose";
	public static string ToggleExperienceCardboard = "RT_ToggleCardboard";
	public static string ToggleExperienceMagicWindow = "RT_ToggleMagicWindow";
	public static string VideoStart = "RT_VideoStart";
	public static string VideoComplete = "RT_VideoComplete";
	public static string VideoExitLongPress = "RT_VideoExitLongPress";
	public static string CollectibleView = "RT_CollectibleView";
	public static string CollectibleSelect = "RT_CollectibleSelect";

	public static void sendApplicationBackEvent() {
		Send(ApplicationBack, new Dictionary<string, string>());
	}

	/// <summary>
	/// The chosen mode goes under "experience", the same key the video events use for it.
	/// </summary>
	public static void sendExperienceChooseEvent(Settings.VRModeType mode) {
		Send(ExperienceChoose, new Dictionary<string, string> { { "experience", mode.ToString() } });
	}

	public static void sendToggleExperienceCardboardEvent() {
		Send(ToggleExperienceCardboard, new Dictionary<string, string>());
	}

	public static void sendToggleExperienceMagicWindowEvent() {
		Send(ToggleExperienceMagicWindow, new Dictionary<string, string>());
	}

	public static void sendVideoStartEvent(string videoID, Settings.QualityModeType quality, Settings.VRModeType mode) {
		Send(VideoStart, VideoBody(videoID, quality, mode));
	}

	public static void sendVideoCompleteEvent(string videoID, Settings.QualityModeType quality, Settings.VRModeType mode) {
		Send(VideoComplete, VideoBody(videoID, quality, mode));
	}

	public static void sendVideoExitLongPressSelectEvent(string videoID, Settings.QualityModeType quality, Settings.VRModeType mode) {
		Send(VideoExitLongPress, VideoBody(videoID, quality, mode));
	}

	public static void sendCollectibleViewEvent(string videoID) {
		Send(CollectibleView, new Dictionary<string, string> { { "videoID", videoID } });
	}

	public static void sendCollectibleSelectEvent(string videoID) {
		Send(CollectibleSelect, new Dictionary<string, string> { { "videoID", videoID } });
	}

	/// <summary>
	/// For a video played in Cardboard mode, "experience" holds "Cardboard" and "quality" holds the
	/// quality enum's name; all three values are strings.
	/// </summary>
	static Dictionary<string, string> VideoBody(string videoID, Settings.QualityModeType quality, Settings.VRModeType mode) {
		return new Dictionary<string, string> { { "videoID", videoID }, { "quality", quality.ToString() }, { "experience", mode.ToString() } };
	}

	/// <summary>
	/// Every event passes through here, so a change to how bodies are encoded or sent is made in
	/// one place.
	/// </summary>
	static void Send(string eventName, Dictionary<string, string> body) {
		CyteraLoader.Instance.sendAnalyticsEvent(eventName, JsonMapper.ToJson(body));
	}
}
