/*
 * Sets up the Cardboard rig for whichever scene is loaded, and keeps itself alive across loads so
 * that the same setup runs again for every new scene.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using UnityEngine.UI;

public class VRSettings : MonoBehaviour 
{	
	public Cardboard cardboard;

	public GameObject headObj;

	public void Awake()
	{
		Setup();

		// Surviving scene loads is what lets OnLevelWasLoaded rerun Setup in each following scene.
		DontDestroyOnLoad(gameObject);
	}

	void Setup()
	{
		if(cardboard == null)
			cardboard = GetComponent<Cardboard>();

		// Only the playback and transition scenes show the head object and follow the stored VR
		// mode; every other scene hides it and turns VR mode off.
		if(Application.loadedLevelName == "videoplayback" || Application.loadedLevelName == "transitionscene")
		{
			headObj.SetActive(true);
			cardboard.VRModeEnabled         = Settings.VRMode == Settings.VRModeType.Cardboard;
            cardboard.EnableAlignmentMarker = true;
            cardboard.EnableSettingsButton  = true;

            // Without VR mode, each stereo controller is matched to the mono field of view and its
            // camera is set to 50 degrees.
            if(cardboard.VRModeEnabled == false)
            {
                foreach(var s in FindObjectsOfType<StereoController>())
                {
                    s.matchMonoFOV   = 1.0f;
                    s.GetComponent<Camera>().fieldOfView = 50;
                }
            }
		}
		else
		{
			headObj.SetActive(false);
			cardboard.VRModeEnabled = false;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		Setup();
	}

	void Update () 
	{
		
	}
}
