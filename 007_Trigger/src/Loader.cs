/*
 * Loads one asset of type T from the solvibex_assets bundle at ResourcePath, keeps the loader
 * animation visible for 2.5 seconds, then hides it and hands the asset to the stored callback.
 * Unload also runs on destroy; it drops the reference, calls LoaderService cleanup only when an
 * asset was held, and shows the animation again.
 */
using UnityEngine;
using System;
using System.Collections;
using Trigger.Service;

public class Loader : MonoBehaviour
{
    [SerializeField]
    private GameObject _loaderAnim;

    private UnityEngine.Object _resourceObj;
    private Action<UnityEngine.Object> _onComplete;
    public string ResourcePath = string.Empty;

    private void OnDestroy()
    {
        Unload();
    }

    public void LoadObj<T>(Action<UnityEngine.Object> onComplete = null) where T : UnityEngine.Object
    {
        _resourceObj = LoaderService.I.LoadFromBundle<T>(ResourcePath, "solvibex_assets");
        _onComplete = onComplete;
        StartCoroutine(OnDisableAnim());
    }

    public void Unload()
    {
        if (_resourceObj != null)
        {
            _resourceObj = null;
            LoaderService.I.Cleanup();
        }

        _loaderAnim.SetActive(true);
    }

    private IEnumerator OnDisableAnim()
    {
        yield return new WaitForSeconds(2.5f);
        _loaderAnim.SetActive(false);

        if (_onComplete != null)
        {
            _onComplete(_resourceObj);
        }
        _onComplete = null;
    }
}
