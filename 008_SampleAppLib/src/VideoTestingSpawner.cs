using UnityEngine;

public class VideoTestingSpawner : MonoBehaviour {

    public GameObject VideoTesterPrefab;

	public void Start () 
	{
		// Spawns the tester only in Auto or Fail quality mode.
		if(Settings.QualityMode == Settings.QualityModeType.Auto || Settings.QualityMode == Settings.QualityModeType.Fail)
			Instantiate(VideoTesterPrefab, transform.position, transform.rotation);
	}
}
