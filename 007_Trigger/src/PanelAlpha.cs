/*
 * Fires OnAlphaOut once when the CanvasGroup alpha falls to 0.1 or below, then OnAlphaFull once
 * when it climbs back to 0.9 or above, checked every frame; alphas between do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelAlpha : MonoBehaviour
{
    public delegate void OnAlphaOutEvent();
    public OnAlphaOutEvent OnAlphaOut;

    public delegate void OnAlphaFullEvent();
    public OnAlphaFullEvent OnAlphaFull;

    private CanvasGroup _canvasGroup;
    /// <summary>
    /// True after the fade-out event fires; it blocks repeats until the alpha reaches 0.9 again.
    /// </summary>
    private bool _flag;
    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        if(_canvasGroup != null)
        {
            if (_canvasGroup.alpha <= 0.1f && _flag == false)
            {
                if (OnAlphaOut != null)
                {
                    OnAlphaOut();
                }

                _flag = true;
            }
            else if (_canvasGroup.alpha >= 0.9f && _flag == true)
            {
                if (OnAlphaFull != null)
                {
                    OnAlphaFull();
                }

                _flag = false;
            }
        }
    }
}
