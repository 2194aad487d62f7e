using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Loads the video catalogue from Settings.JsonUrl, or from the copy shipped in StreamingAssets, and
/// keeps it across scene loads. Loaded fires after each load.
/// </summary>
public class DataProvider : MonoBehaviour {
	public const string BundleID = "ralvevik";

	private static DataProvider _instance;

	/// <summary>
	/// Made on first use, so the panels that read it in Awake always find one.
	/// </summary>
	public static DataProvider Instance {
		get {
			if (_instance == null) {
				GameObject obj = new GameObject("DataProvider");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<DataProvider>();
			}
			return _instance;
		}
	}

	public static string DefaultUrl {
		get { return new Uri(Path.Combine(Path.Combine(Application.streamingAssetsPath, BundleID), "catalogue.json")).AbsoluteUri; }
	}

	public event Action Loaded;

	public bool loaded = false;

	public List<VideoData> Videos = new List<VideoData>();

	void Awake() {
		StartCoroutine(Load());
	}

	public IEnumerable<VideoData> GetVideos() {
		return Videos;
	}

	public IEnumerator Load() {
		string url = string.IsNullOrEmpty(Settings.JsonUrl) ? DefaultUrl : Settings.JsonUrl;
		Debug.Log("DataProvider: loading " + url);
		WWW request = new WWW(url);
		yield return request;
		if (!string.IsNullOrEmpty(request.error)) {
			Debug.LogError("DataProvider: " + request.error);
			yield break;
		}
		List<VideoData> videos = new List<VideoData>();
		foreach (JsonData entry in JsonMapper.ToObject(request.text)["videos"]) {
			videos.Add(new VideoData(JsonMapper.ToObject<VideoData.Info>(entry.ToJson()), url));
		}
		Videos = videos;
		loaded = true;
		Debug.Log("DataProvider: loaded " + Videos.Count + " videos");
		if (Loaded != null)
			Loaded();
	}
}
