/*
 * Deactivates its game object on Start when the running platform matches the platform chosen in
 * the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using JediTrainer;

public class HideUIForPlatform : MonoBehaviour
{

	public RuntimePlatform platform;

	public void Start()
	{
		if(Application.platform == platform)
		{
			this.gameObject.SetActive(false);
		}

        if (platform == RuntimePlatform.Android)
        {
            this.gameObject.SetActive(false);
        }
	}
}
