/*
 * Counts down SecondsToWait, showing whole seconds each frame once the page has appeared, then
 * starts the VideoManager's video.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIPageCardboard : UIPage
{
    public float SecondsToWait = 5;
    public Text Timer;

    public override void OnAppearing()
    {
        base.OnAppearing();

        Timer.text = Mathf.Ceil(SecondsToWait).ToString();
    }

    public override void OnAppeared()
    {
        base.OnAppeared();

        StartCoroutine(CountdownToChange());
    }

    IEnumerator CountdownToChange()
    {
        // Ceil rounds remaining time up, so 5 seconds shows 5 until 4 remain; 0.3 left still shows
        // 1.
        for (float t = SecondsToWait; t > 0; t -= Time.deltaTime)
        {
            Timer.text = Mathf.Ceil(t).ToString();
            yield return null;
        }

        StartCoroutine(FindObjectOfType<VideoManager>().StartVideo());
    }
}
