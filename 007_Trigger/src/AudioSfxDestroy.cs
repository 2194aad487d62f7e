/*
 * Caches the AudioSource on enable and destroys this GameObject on the first Update that finds it
 * not playing.
 */
using UnityEngine;

public class AudioSfxDestroy : MonoBehaviour
{
														private AudioSource				_audioClip;
	
															
	private void OnEnable()
	{
		if (_audioClip == null)
		{
			_audioClip = GetComponent<AudioSource>();
		}
	}

	private void Update()
	{

		if (_audioClip != null && _audioClip.isPlaying == false)
		{
			Destroy(gameObject);
		}
	}
}
