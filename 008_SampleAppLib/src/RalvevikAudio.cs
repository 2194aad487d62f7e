using System.Collections;
using UnityEngine;
using ZallaNo;

/// <summary>
/// Gives its AudioSource the current video's track, "audio/&lt;video ID&gt;_&lt;Track&gt;" in the
/// feature's bundle; a video without that track leaves the source with no clip.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class RalvevikAudio : MonoBehaviour {
	public string Track = "main";

	public IEnumerator Setup(VideoData video) {
		AudioSource source = GetComponent<AudioSource>();
		source.clip = null;
		AssetBundle bundle = CyteraLoader.GetBundle(DataProvider.BundleID);
		string asset = "audio/" + video.ID + "_" + Track;
		if (bundle == null || !bundle.Contains(asset))
			yield break;
		AssetBundleRequest request = bundle.LoadAssetAsync<AudioClip>(asset);
		yield return request;
		source.clip = request.asset as AudioClip;
		Debug.Log("RalvevikAudio: " + asset + " ready");
	}
}
