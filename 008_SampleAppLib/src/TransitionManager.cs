/*
 * Hides the continue button, frees unused assets and loads the playback scene additively, then
 * shows the button one second after that load finishes; immersive mode is turned on at start.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class TransitionManager : MonoBehaviour 
{
    public GameObject Canvas;
	public GameObject ContinueButton;
    public String       SceneToLoad = "videoplayback";

	public void Start () 
	{
        ContinueButton.SetActive(false);
		StartCoroutine(LoadPlayback());
		RalvevikPlugin.Instance.Immersive(true);
	}

    public IEnumerator LoadPlayback()
    {	
    	yield return Resources.UnloadUnusedAssets();

        // Additive loading keeps this scene's objects alive next to the loaded playback scene.
        yield return Application.LoadLevelAdditiveAsync(SceneToLoad);
        
        yield return new WaitForSeconds(1.0f);

		ContinueButton.SetActive(true);
    }
	
	public void Update () 
	{
		
	}
}
