using System;
using System.IO;
using UnityEngine;
using ZallaNo;

/// <summary>
/// One catalogue entry with its progress: downloaded file, plays and unlocked collectible. Progress
/// is kept in PlayerPrefs under the video's ID, so it survives catalogue reloads.
/// </summary>
public class VideoData {

	public enum State {
		NotAvailableYet,
		Available,
		AvailablePlayedBefore
	}

	/// <summary>
	/// The catalogue's fields for one video, as the catalogue file names them. Times are in seconds.
	/// </summary>
	public class Info {
		public string ID;
		public string Video;
		public string Collectible;
		public float LoopFrom;
		public float LoopTo;
		public int HasHologram;
		public string HoloMessageText;
		public float HoloCancelTime;
		public float LoopTargetTime;
	}

	public Info data;

	/// <summary>
	/// Where the video is downloaded from: the catalogue's Video resolved against the catalogue's URL.
	/// </summary>
	public string VideoUrl;

	public event Action StateChanged;

	public VideoData(Info info, string catalogueUrl) {
		data = info;
		VideoUrl = new Uri(new Uri(catalogueUrl), info.Video).AbsoluteUri;
	}

	public string ID {
		get { return data.ID; }
	}

	public float LoopFrom {
		get { return data.LoopFrom; }
	}

	public float LoopTo {
		get { return data.LoopTo; }
	}

	/// <summary>
	/// The downloaded video's file; the video is available once it exists.
	/// </summary>
	public string VideoPath {
		get { return Path.Combine(Path.Combine(Application.persistentDataPath, "videos"), ID + Path.GetExtension(data.Video)); }
	}

	public int Plays {
		get { return PlayerPrefs.GetInt("Plays_" + ID, 0); }
	}

	public bool CollectibleUnlocked {
		get { return PlayerPrefs.GetInt("Collectible_" + ID, 0) == 1; }
	}

	public State CurrentState {
		get {
			if (!File.Exists(VideoPath))
				return State.NotAvailableYet;
			return Plays > 0 ? State.AvailablePlayedBefore : State.Available;
		}
	}

	/// <summary>
	/// The collectible's art from the feature's bundle, or null while it is locked.
	/// </summary>
	public Texture2D collectibleRes1024 {
		get {
			AssetBundle bundle = CyteraLoader.GetBundle(DataProvider.BundleID);
			if (!CollectibleUnlocked || bundle == null)
				return null;
			return bundle.LoadAsset<Texture2D>(data.Collectible);
		}
	}

	public void UnlockCollectible() {
		PlayerPrefs.SetInt("Collectible_" + ID, 1);
		PlayerPrefs.Save();
		OnStateChanged();
	}

	public void AddPlay() {
		PlayerPrefs.SetInt("Plays_" + ID, Plays + 1);
		PlayerPrefs.Save();
		Analytics.VideoPlayed(this, Plays);
		OnStateChanged();
	}

	/// <summary>
	/// Removes the downloaded file; the video is offered for download again.
	/// </summary>
	public void Delete() {
		if (File.Exists(VideoPath))
			File.Delete(VideoPath);
		OnStateChanged();
	}

	public void OnStateChanged() {
		if (StateChanged != null)
			StateChanged();
	}
}
