/*
 * On Start, sets the attached Image component's sprite to androidImage.
 */
using UnityEngine;
using UnityEngine.UI;
using JediTrainer;

public class SwapImageForPlatform : MonoBehaviour
{
	public Sprite androidImage;

	public void Start()
	{
		GetComponent<Image>().sprite = androidImage;
	}
}
