using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZallaNo;

/// <summary>
/// Asks the host's resource service, through ResourceManagerHelper, for the videos not yet on the
/// device, whenever asked and whenever the catalogue loads. A successful RESOURCE_AVAILABLE reply for a video's group makes that video available.
/// </summary>
public class DownloadMgr {
	private static DownloadMgr _instance;

	public static DownloadMgr Instance {
		get {
			if (_instance == null)
				_instance = new DownloadMgr();
			return _instance;
		}
	}

	/// <summary>
	/// Requests in flight by group ID; a video is asked for again only once its request has ended.
	/// </summary>
	readonly Dictionary<string, VideoData> pending = new Dictionary<string, VideoData>();

	DownloadMgr() {
		ResourceManagerHelper.Instance.EventUpdate += OnResourceEvent;
		// The catalogue may still be loading at the first request: each load asks again.
		DataProvider.Instance.Loaded += RequestAll;
	}

	public void RequestAll() {
		foreach (VideoData video in DataProvider.Instance.GetVideos()) {
			if (video.CurrentState != VideoData.State.NotAvailableYet || pending.ContainsValue(video))
				continue;
			string group = ResourceManagerHelper.Instance.sendResourceGetRequest(null,
				new string[] { video.VideoUrl }, new string[] { Path.GetFileName(video.VideoPath) }, null, null, new bool[] { false });
			Debug.Log("DownloadMgr: requested " + video.ID + " as " + group);
			if (group != null)
				pending[group] = video;
		}
	}

	void OnResourceEvent(object sender, ResourceManagerHelper.ResourceArgs args) {
		VideoData video;
		if (args.id == null || !pending.TryGetValue(args.id, out video))
			return;
		if (args.eventName == "RESOURCE_PROGRESS")
			return;
		pending.Remove(args.id);
		Directory.CreateDirectory(Path.GetDirectoryName(video.VideoPath));
		bool success = args.eventName == "RESOURCE_AVAILABLE" && args.resources.Count > 0 && args.resources.TrueForAll(r => r.success);
		Debug.Log("DownloadMgr: " + video.ID + " " + args.eventName + (success ? "" : " failed " + args.error));
		if (success) {
			// The service keeps the file where it chose; the video is moved to its own place.
			File.Move(args.resources[0].file, video.VideoPath, true);
			video.OnStateChanged();
		}
	}
}
