using UnityEngine;

public class VideoTestingSpawner : MonoBehaviour {

    public GameObject VideoTesterPrefab;

	public void Start () 
	{
		// Spawns the tester only while the quality mode is not set yet, or failed.
		if(Settings.QualityMode == Settings.QualityModeType.NotSet || Settings.QualityMode == Settings.QualityModeType.Fail)
			Instantiate(VideoTesterPrefab, transform.position, transform.rotation);
	}
}
