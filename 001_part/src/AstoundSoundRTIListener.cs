/*
 * Publishes the scene's single active listener through two static fields that every RTI filter
 * reads in FixedUpdate, and holds the global settings the filters copy when they do not override
 * them. It also sends the full-3D voice cap to the native library whenever the inspector value
 * changes.
 */
using UnityEngine;

[AddComponentMenu("AstoundSound/RTI Listener")]
public class AstoundSoundRTIListener : MonoBehaviour
{
    public enum Full3dCullingType : int
    {
        ByVolume = 0,
        ByDistance = 1
    }

    public bool full3d = true;
    public bool spatialInterpolation = true;
    public bool filterSmoothing = true;
    public float spreadThreshold = AstoundSoundConfigs.defSpreadThreshold;
    public bool enableReverb = false;
    public float reverbCofactor = AstoundSoundConfigs.defReverbCofactor;
    public bool enhanceDistEffect = true;

    public int maxFull3DVoiceCount = AstoundSoundConfigs.defMaxFull3DVoiceCount;

    public Full3dCullingType full3dCullingType = Full3dCullingType.ByVolume;

    int _lastMaxFull3DVoiceCount = -1;

    public static AstoundSoundRTIListener globalListener = null;
    public static bool listnerExist = false;

    const string DllName = "astoundsound-rti";

    public void OnEnable()
    {
        // A second listener logs an error and stays unregistered, and the one enabled first keeps
        // the role.
        if (listnerExist == true && globalListener != this)
        {
            Debug.LogError("Please make sure only one AstoundSoundRTIListner exists in the scene.");
            return;
        }

        globalListener = this;
        listnerExist = true;
    }

    public void OnDisable()
    {
        // Disabling the active listener clears the static state, which makes every filter bypass processing.
        if (globalListener != this)
            return;
        listnerExist = false;
        globalListener = null;
    }

    void FixedUpdate()
    {
        // The -1 start value forces the cap to be sent on the first tick; after that it is sent
        // only when it changes, clamped to 0–256.
        if (_lastMaxFull3DVoiceCount != maxFull3DVoiceCount)
        {
            maxFull3DVoiceCount = Mathf.Clamp(maxFull3DVoiceCount, 0, AstoundSoundConfigs.maxMaxFull3DVoiceCount);
            AstoundSoundRTIAPIs.AstoundSound_RTI_SetMaxFull3DVoiceCount(maxFull3DVoiceCount);
            _lastMaxFull3DVoiceCount = maxFull3DVoiceCount;
        }

        // Clamped every tick so the filters that copy this value get 0–100.
        reverbCofactor = Mathf.Clamp(reverbCofactor, 0, 100);
    }

    void OnAudioFilterRead(float[] data, int channels)
    {
    }
}// public class AstoundSoundRTIListener : MonoBehaviour
