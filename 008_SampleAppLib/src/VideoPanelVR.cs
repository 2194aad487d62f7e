/*
 * Builds a row of VR buttons, one for each playable video except the one already loaded, and lays
 * the row out along x on the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoPanelVR : MonoBehaviour
{	
	public List<VideoButtonVR>	buttons;
    public VideoButtonVR		Prefab;

    DataProvider provider;

    private float buttonWidth = 1.0f;

    void Awake()
    {
    	provider	= DataProvider.Instance;

    	foreach(var video in provider.GetVideos())
    	{	
    		var state 			= video.CurrentState;

    		// Only Available and AvailablePlayedBefore videos get a button.
    		if(state != VideoData.State.Available && state != VideoData.State.AvailablePlayedBefore)
    			continue;

    		// don't instantiate one for the one we already have loaded
			if(video == Settings.CurrentVideo)
				continue;

    		var newVidGO		= (GameObject)Instantiate(Prefab.gameObject, Vector3.zero, Quaternion.identity);
    		newVidGO.SetActive(true);
			newVidGO.transform.SetParent(transform, false);

			var vidBtn			= newVidGO.GetComponent<VideoButtonVR>();

			vidBtn.Setup(video);

			buttons.Add(vidBtn);
    	}

    	for(var j = 0; j < buttons.Count; j++)
    	{
    		// With 3 buttons and width 1, xOffset is 1.5 and the positions are -1.5, -0.5 and 0.5.
    		// Buttons already in the serialized list before Awake are placed in the same row.
    		var xOffset = buttons.Count*buttonWidth/2.0f;
    		
    		buttons[j].transform.localPosition = new Vector3(j*(buttonWidth)-xOffset, 0f, 0f);
    	}
    	

		// The template is hidden only after cloning; each clone was activated on its own when it
		// was created.
		Prefab.gameObject.SetActive(false);
    }

    void Start () 
	{

	}
	
	void Update () 
	{
		
	}
}
