/*
 * Spatializes one AudioSource's stereo output through its own native RTI instance. FixedUpdate, on
 * the main thread, reads the single listener, the transforms and the AudioSource settings. It
 * fills _rtiParameter with the listener-relative position, a 0–100 distance, option flags and a
 * culling priority, and steps _rtiVolume, a wet level driven by the source's spread.
 * OnAudioFilterRead, on the audio thread, copies each stereo block into an unmanaged buffer and
 * runs the native in-place process with the latest parameters. It then blends the result with the
 * dry signal by _rtiVolume and panLevel.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

[AddComponentMenu("AstoundSound/RTI Filter")]
public class AstoundSoundRTIFilter : MonoBehaviour
{
    /// <summary>
    /// When true, this component's full3d, spatialInterpolation, filterSmoothing and
    /// spreadThreshold replace the listener's values.
    /// </summary>
    public bool overrideListenerDirectionParameter = false;
    public bool full3d = true;
    public bool spatialInterpolation = true;
    public bool filterSmoothing = true;
    public float spreadThreshold = AstoundSoundConfigs.defSpreadThreshold;
    /// <summary>
    /// When true, this component's enableReverb, reverbCofactor and enhanceDistEffect replace the
    /// listener's values.
    /// </summary>
    public bool overrideListenerDistanceParameter = false;
    public bool enableReverb = false;
    public float reverbCofactor = AstoundSoundConfigs.defReverbCofactor;
    public bool enhanceDistEffect = true;
    /// <summary>
    /// The _g fields are copies of the listener's settings taken each processed tick and used when
    /// the matching override flag is off.
    /// </summary>
    bool _gListenerExist = false;
    bool _gFull3d = false;
    bool _gSpatialInterpolation = true;
    bool _gFilterSmoothing = true;
    bool _gEnableReverb = false;
    float _gReverbCofactor = 50;
    bool _gEnhanceDistEffect = true;
    AstoundSoundRTIListener.Full3dCullingType _gFull3dCullingType = AstoundSoundRTIListener.Full3dCullingType.ByVolume;
    float _gSpreadThreshold = 45;

    /// <summary>
    /// Divides the priority for ByDistance and multiplies it for ByVolume, so in both modes a
    /// larger ratio gives a smaller priority value; a ratio of 0 makes the ByDistance division
    /// return infinity or NaN.
    /// </summary>
    public float priorityRatio = 1.0f;
    /// <summary>
    /// When true, the native instance is stopped once the AudioSource stops playing, and blocks
    /// pass through until it plays again.
    /// </summary>
    public bool filterAutoStop = true;

    AstoundSoundRTIFilterWrapper _rtiFilter = null;

    AudioSource _audioSource = null;
    Transform _transform = null;

    /// <summary>
    /// _distance is a 0–100 percentage of the way from minDistance to maxDistance, not world units.
    /// </summary>
    float _minDistance = 0, _maxDistance = 100, _distance = 100, _volume = 1.0f;
    /// <summary>
    /// Set when Stop has been sent, so the stop is not repeated each tick and audio passes through
    /// dry; cleared whenever the source is processed again.
    /// </summary>
    bool _filterStopped = false;
    bool _isTooShort = false;

    AudioRolloffMode _audioRolloffMode = AudioRolloffMode.Logarithmic;

    bool _warnedNoListener = false;
    bool _isEnabled = false;

    /// <summary>
    /// Holds 2048 floats, the same capacity as the wrapper's 8192-byte unmanaged buffer at 4 bytes
    /// per float.
    /// </summary>
    float[] _rtiBuf = new float[2048];
    Vector3 _toSource = Vector3.zero;

    /// <summary>
    /// Wet level between 0 and 1, moved by 0.05 per tick, so a full fade takes 20 ticks.
    /// </summary>
    float _rtiVolume = 1.0f;

    float _panLevel = 1.0f;

    AstoundSoundRTIAPIs.RTIParameter _rtiParameter = new AstoundSoundRTIAPIs.RTIParameter
    {
    };

    void Awake()
    {
        if (_rtiFilter == null)
            _rtiFilter = new AstoundSoundRTIFilterWrapper();
    }
    void OnDestroy()
    {
        if (_rtiFilter != null)
        {
            Destroy(_rtiFilter);
            _rtiFilter = null;
        }
    }

    void OnEnable()
    {
        _transform = transform;
        _audioSource = (AudioSource)GetComponent(typeof(AudioSource));
        if (_audioSource == null)
        {
            Debug.LogError("Missing Audio Source");
            _isEnabled = false;
        }
        else
            _isEnabled = true;
        
    }

    void OnDisable()
    {
        _isEnabled = false;
    }

    void FixedUpdate()
    {
        if (_audioSource == null)
            return;

        if ((!_audioSource.isPlaying && filterAutoStop) && !_filterStopped)
        {
            _filterStopped = true;
            _rtiFilter.Stop();
        }

        AstoundSoundRTIListener listener = AstoundSoundRTIListener.globalListener;

        _gListenerExist = AstoundSoundRTIListener.listnerExist;
        if (_gListenerExist == false)
        {
            if (!_warnedNoListener)
            {
                _warnedNoListener = true;
                Debug.LogWarning("Missing AstoundSound RTI Listener, bypassing all RTI effects");
            }
        }
        else
        {
            _warnedNoListener = false;
        }

        // Processing runs only while a listener exists and the source is playing, or at any time
        // when filterAutoStop is off.
        if (_isEnabled && _gListenerExist && _transform && ((_audioSource.isPlaying || !filterAutoStop)))
        {
            _filterStopped = false;
            _isTooShort = false;
            if (_audioSource.clip)
                _isTooShort = _audioSource.clip.length < AstoundSoundConfigs.defClipTooShortLength ? true : false;

            _panLevel = _audioSource.panLevel;

            // Tests this component's own flags whatever the override settings are; when both are
            // off, the parameters keep their last values and the crossfade is not stepped.
            if (full3d == false && enableReverb == false)
                return;

            _gFull3d = listener.full3d;
            _gSpatialInterpolation = listener.spatialInterpolation;
            _gFilterSmoothing = listener.filterSmoothing;
            _gEnableReverb = listener.enableReverb;
            _gReverbCofactor = listener.reverbCofactor;
            _gEnhanceDistEffect = listener.enhanceDistEffect;
            _gFull3dCullingType = listener.full3dCullingType;
            _gSpreadThreshold = listener.spreadThreshold;

            Vector3 toSource = _transform.position - listener.transform.position;
            Vector3 toSourceDir = toSource.normalized;
            float totalDistance = toSource.magnitude;
            // A source exactly at the listener has no direction, so normalizing gives zero, and
            // the native instance is stopped rather than given that position.
            if (toSourceDir == Vector3.zero)
            {
                _filterStopped = true;
                _rtiFilter.Stop();
                return;
            }

            // Rotates into listener space without applying the listener's scale, so the length
            // stays in world units.
            _toSource = listener.transform.InverseTransformDirection(toSource);

            _minDistance = _audioSource.minDistance;
            _maxDistance = _audioSource.maxDistance;
            // Example: minDistance 1, maxDistance 101 and a source 51 units away give (50 / 100) *
            // 100 = 50; anything nearer than minDistance is 0, and anything past maxDistance
            // clamps to 100.
            _distance = Mathf.Clamp(totalDistance < _minDistance ? 0 : ((totalDistance - _minDistance) / (_maxDistance - _minDistance)) * 100, 0 , 100);
            _volume = _audioSource.volume;
            _audioRolloffMode = _audioSource.rolloffMode;

            _rtiParameter.azimuth = 0;
            _rtiParameter.elevation = 0;
            _rtiParameter.distance = _distance;

            _rtiParameter.cartesian = 1;
            _rtiParameter.mincartesiandistance = _minDistance;
            _rtiParameter.maxcartesiandistance = _maxDistance;
            _rtiParameter.positionx = _toSource.x;
            // Unity's Y (up) and Z (forward) are swapped when copied into the native position
            // fields.
            _rtiParameter.positiony = _toSource.z;
            _rtiParameter.positionz = _toSource.y;

            float spread;
            if (overrideListenerDirectionParameter)
            {
                _rtiParameter.full3d = full3d ? 1 : 0;
                _rtiParameter.spatialinterpolation = spatialInterpolation ? 1 : 0;
                // Clips shorter than 0.5 seconds get smoothing turned off whichever set of
                // settings is used.
                _rtiParameter.filtersmoothing = ((filterSmoothing == true) && _isTooShort == false) ? 1 : 0;
                spread = spreadThreshold;
            }
            else
            {
                _rtiParameter.full3d = _gFull3d ? 1 : 0;
                _rtiParameter.spatialinterpolation = _gSpatialInterpolation ? 1 : 0;
                _rtiParameter.filtersmoothing = (_gFilterSmoothing == true && _isTooShort == false) ? 1 : 0;
                spread = _gSpreadThreshold;
            }
            _rtiParameter.noisefloorreduction = 0;

            if (overrideListenerDistanceParameter)
            {
                // Reverb is sent as enabled only for a nonzero cofactor; that test uses the value
                // as it stands before the 0–100 clamp that follows.
                _rtiParameter.enablereverb = enableReverb ? (reverbCofactor == 0 ? 0 : 1) : 0;
                reverbCofactor = Mathf.Clamp(reverbCofactor, 0, 100);
                _rtiParameter.reverbcofactor = reverbCofactor;
                _rtiParameter.enhancedistanceeffect = enhanceDistEffect ? 1 : 0;
            }
            else
            {
                _rtiParameter.enablereverb = _gEnableReverb ? (_gReverbCofactor == 0 ? 0 : 1) : 0;
                _gReverbCofactor = Mathf.Clamp(_gReverbCofactor, 0, 100);
                _rtiParameter.reverbcofactor = _gReverbCofactor;
                _rtiParameter.enhancedistanceeffect = _gEnhanceDistEffect ? 1 : 0;
            }

            // In both modes a nearer or louder source gets a smaller priority value.
            if (_gFull3dCullingType == AstoundSoundRTIListener.Full3dCullingType.ByDistance)
            {
                _rtiParameter.priority = _distance / priorityRatio;
            }
            else
            if (_gFull3dCullingType == AstoundSoundRTIListener.Full3dCullingType.ByVolume)
            {
                float distancePara = _distance / 100;
                if (distancePara > 1)
                    distancePara = 1;

                float volume = 1.0f;
                if (_audioRolloffMode == AudioRolloffMode.Linear)
                {
                    volume = (1 - distancePara) * _volume;
                }
                else
                {
                    // Logarithmic and custom rolloff both use the squared falloff. Example:
                    // _distance 50 and volume 0.8 give 0.5 * 0.8 = 0.4 for Linear and 0.25 * 0.8 =
                    // 0.2 otherwise, so a priority of -0.4 or -0.2 with ratio 1.
                    volume = (1 - distancePara) * (1 - distancePara) * _volume;
                }

                _rtiParameter.priority = -volume * priorityRatio;
            }

            _rtiParameter.sortfull3dculling = 1;

            // A spread at or below the threshold fades the processed signal in, and a wider spread
            // fades it out, one step per FixedUpdate.
            if (_audioSource.spread <= spread)
            {
                // From 0.95 the step reaches 1.0; the clamp absorbs float rounding.
                if (_rtiVolume <= 0.95f)
                {
                    _rtiVolume += AstoundSoundConfigs.crossfadeStep;
                    if (_rtiVolume > 1.0f)
                        _rtiVolume = 1.0f;
                }
            }
            else
            {
                if (_rtiVolume >= 0.05f)
                {
                    _rtiVolume -= AstoundSoundConfigs.crossfadeStep;
                    if (_rtiVolume < 0.0f)
                        _rtiVolume = 0.0f;
                }
            }
        }// if (_isEnabled && _gListenerExist && _transform && ((_audioSource.isPlaying || !filterAutoStop)))
    }

    void OnAudioFilterRead(float[] data, int channels)
    {
        // Runs on the audio thread with whatever parameters the last FixedUpdate left. Only stereo
        // blocks are processed; blocks with any other channel count pass through unchanged.
        if (_isEnabled == false || channels != 2 ||_gListenerExist == false || _filterStopped)
            return;

        if (_rtiVolume > 0)
        {
            if (full3d == false && enableReverb == false)
            {
                return;
            }
            // Blocks larger than 2048 floats pass through unchanged, because neither buffer can
            // hold them.
            if (data.Length > _rtiBuf.Length)
                return;
            Marshal.Copy(data, 0, _rtiFilter.m_tempBuf, data.Length);
            // A 2048-float stereo block gives 1024 frames.
            _rtiParameter.totalsamples = data.Length / channels;
            _rtiParameter.pfBuff = _rtiFilter.m_tempBuf;
            _rtiFilter.CalculateInPlace(_rtiParameter);

            // At full wet level the processed block replaces the input outright, so panLevel has
            // no effect.
            if (_rtiVolume >= 1)
            {
                Marshal.Copy(_rtiFilter.m_tempBuf, data, 0, data.Length);
            }
            else
            {
                Marshal.Copy(_rtiFilter.m_tempBuf, _rtiBuf, 0, data.Length);
                // Example: _rtiVolume 0.5 with panLevel 1 gives an even dry/wet mix; panLevel 0
                // leaves the block dry.
                float vol = Mathf.Clamp01(_rtiVolume * _panLevel);
                float oldVol = 1.0f - vol;
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (data[i] * oldVol) + (_rtiBuf[i] * vol);
                }
            }
        }
    }

    /// <summary>
    /// Pairs an unmanaged sample buffer with one native RTI instance. Both are created in the
    /// constructor and released together by CleanUp, which runs from the finalizer or from Dispose.
    /// </summary>
    internal sealed class AstoundSoundRTIFilterWrapper : UnityEngine.Object
    {
        public IntPtr m_tempBuf = IntPtr.Zero;

        HandleRef m_handle;
        void CleanUp()
        {
            Marshal.FreeCoTaskMem(m_tempBuf);
            AstoundSoundRTIAPIs.AstoundSound_RTI_DeleteInstance(m_handle.Handle);
            m_handle = new HandleRef(this, IntPtr.Zero);
        }

        public AstoundSoundRTIFilterWrapper()
        {
            // 8192 bytes hold 2048 floats, matching _rtiBuf and the size check in
            // OnAudioFilterRead.
            m_tempBuf = Marshal.AllocCoTaskMem(8192);
            IntPtr handle = AstoundSoundRTIAPIs.AstoundSound_RTI_CreateInstance();
            m_handle = new HandleRef(this, handle);
        }
        ~AstoundSoundRTIFilterWrapper()
        {
            CleanUp();
        }

        public void Dispose()
        {
            CleanUp();
            // After an explicit cleanup the finalizer is suppressed, so CleanUp does not run a
            // second time.
            System.GC.SuppressFinalize(this);
        }

        public void Stop()
        {
            AstoundSoundRTIAPIs.AstoundSound_RTI_StopInstance(m_handle.Handle);
        }
        
        public void CalculateInPlace(AstoundSoundRTIAPIs.RTIParameter parameter)
        {
            AstoundSoundRTIAPIs.AstoundSound_RTI_ProcessInPlace(m_handle.Handle, parameter);
        }

        public void CalculateOutOfPlace(float[] pInBuf, float[] pOutBuf, AstoundSoundRTIAPIs.RTIParameter parameter)
        {
            AstoundSoundRTIAPIs.AstoundSound_RTI_ProcessOutOfPlace(m_handle.Handle, parameter, pInBuf, pOutBuf);
        }
    }// internal sealed class AstoundSoundRTIFilterWrapper : UnityEngine.Object
}
