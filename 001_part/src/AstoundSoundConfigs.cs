/// <summary>
/// Compile-time defaults and limits read by the RTI listener and filter: initial toggles, reverb
/// cofactor 50, a voice cap of 10 bounded by 256, spread threshold 45 degrees, short-clip cutoff
/// 0.5 seconds and a crossfade step of 0.05 per tick.
/// </summary>
public class AstoundSoundConfigs
{
    public const bool defFull3d = true;
    public const bool defSpatialInterpolation = true;
    public const bool defFilterSmoothing = true;
    public const bool defEnableReverb = false;
    public const float defReverbCofactor = 50;
    public const bool defEnhanceDistEffect = true;

    public const int defMaxFull3DVoiceCount = 10;
    public const int maxMaxFull3DVoiceCount = 256;

    public const AstoundSoundRTIListener.Full3dCullingType defFull3dCullingType = AstoundSoundRTIListener.Full3dCullingType.ByVolume;

    public const float defSpreadThreshold = 45.0f;

    public const float defClipTooShortLength = 0.5f;

    public const float crossfadeStep = 0.05f;

    public const bool defFilterAutoStop = true;
}
