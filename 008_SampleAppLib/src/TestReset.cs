/*
 * Calls FinishAndExit on the video manager on each frame that more than three touches are down or
 * Escape is held.
 */
using UnityEngine;

public class TestReset : MonoBehaviour {
    public VideoManager vidMan;

    void Start()
    {
        Debug.LogWarning("REMOVE ME BEFORE RELEASE.");
    }

    void Update()
    {
        if (Input.touchCount > 3)
        {
            vidMan.FinishAndExit();
        }
        if (Input.GetKey(KeyCode.Escape))
            vidMan.FinishAndExit();
    }
}
