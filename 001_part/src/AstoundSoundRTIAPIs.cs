/*
 * Routes every call into the native RTI spatializer to one of two P/Invoke bindings with identical
 * signatures, picked at run time from Application.platform. On iOS, Xbox 360 and Xbox One the
 * entry points are resolved through "__Internal"; on every other platform they come from the
 * "astoundsound-rti" library. Callers use the public static wrappers, which hide that choice. The
 * component itself also owns one native instance, created in Awake and released in OnDestroy.
 * RTIParameter is the settings block handed to the process functions.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class AstoundSoundRTIAPIs : MonoBehaviour
{
    /// <summary>
    /// Handle from the native create call, handed back to the delete call in OnDestroy.
    /// </summary>
    IntPtr instance;

    void Awake()
    {
        instance = AstoundSound_RTI_CreateInstance();
    }
    void OnDestroy()
    {
        AstoundSound_RTI_DeleteInstance(instance);
    }

    /// <summary>
    /// Each of the seven wrappers repeats the same platform test; a platform added to one branch
    /// has to be added to all of them, so that create, process and delete never mix the two
    /// libraries.
    /// </summary>
    public static IntPtr AstoundSound_RTI_CreateInstance()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            return AstoundSoundRTIStaticAPIs.AstoundSound_RTI_CreateInstance();
        else
            return AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_CreateInstance();
    }
    /// <summary>
    /// The native int status is dropped here, so the caller gets no result.
    /// </summary>
    public static void AstoundSound_RTI_DeleteInstance(IntPtr aID)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            AstoundSoundRTIStaticAPIs.AstoundSound_RTI_DeleteInstance(aID);
        else
            AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_DeleteInstance(aID);
    }
    public static void AstoundSound_RTI_StopInstance(IntPtr aID)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            AstoundSoundRTIStaticAPIs.AstoundSound_RTI_StopInstance(aID);
        else
            AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_StopInstance(aID);
    }
    /// <summary>
    /// The struct goes by value, so the native side gets a copy of the fields and any changes it
    /// makes to them do not come back; the audio itself is rewritten through parameter.pfBuff.
    /// </summary>
    public static void AstoundSound_RTI_ProcessInPlace(IntPtr aID, RTIParameter parameter)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            AstoundSoundRTIStaticAPIs.AstoundSound_RTI_ProcessInPlace(aID, parameter);
        else
            AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_ProcessInPlace(aID, parameter);
    }
    /// <summary>
    /// Works on separate managed input and output arrays rather than on the unmanaged pfBuff buffer
    /// that the in-place variant uses.
    /// </summary>
    public static void AstoundSound_RTI_ProcessOutOfPlace(IntPtr aID, RTIParameter parameter, float[] pInBuf, float[] pOutBuf)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            AstoundSoundRTIStaticAPIs.AstoundSound_RTI_ProcessOutOfPlace(aID, parameter, pInBuf, pOutBuf);
        else
            AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_ProcessOutOfPlace(aID, parameter, pInBuf, pOutBuf);
    }
    /// <summary>
    /// Takes no instance handle; unlike the other void wrappers, it returns the native int result.
    /// </summary>
    public static int AstoundSound_RTI_SetMaxFull3DVoiceCount(int count)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            return AstoundSoundRTIStaticAPIs.AstoundSound_RTI_SetMaxFull3DVoiceCount(count);
        else
            return AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_SetMaxFull3DVoiceCount(count);
    }
    public static void AstoundSound_RTI_SortFull3DCullingList()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.XBOX360 ||
            Application.platform == RuntimePlatform.XboxOne)
            AstoundSoundRTIStaticAPIs.AstoundSound_RTI_SortFull3DCullingList();
        else
            AstoundSoundRTIDynamicAPIs.AstoundSound_RTI_SortFull3DCullingList();
    }

    /// <summary>
    /// "__Internal" makes the runtime resolve these symbols from the executable itself, which is
    /// how statically linked native plugins are reached.
    /// </summary>
    internal class AstoundSoundRTIStaticAPIs
    {
        const string DllName = "__Internal";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AstoundSound_RTI_CreateInstance();
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_DeleteInstance(IntPtr aID);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_StopInstance(IntPtr aID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_ProcessInPlace(IntPtr aID, RTIParameter parameter);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_ProcessOutOfPlace(IntPtr aID, RTIParameter parameter, float[] pInBuf, float[] pOutBuf);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_SetMaxFull3DVoiceCount(int count);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void AstoundSound_RTI_SortFull3DCullingList();
    }

    /// <summary>
    /// Same entry points as the static class, loaded from the astoundsound-rti library; both
    /// classes must keep identical signatures because the wrappers call them interchangeably.
    /// </summary>
    internal class AstoundSoundRTIDynamicAPIs
    {
        const string DllName = "astoundsound-rti";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AstoundSound_RTI_CreateInstance();
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_DeleteInstance(IntPtr aID);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_StopInstance(IntPtr aID);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_ProcessInPlace(IntPtr aID, RTIParameter parameter);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_ProcessOutOfPlace(IntPtr aID, RTIParameter parameter, float[] pInBuf, float[] pOutBuf);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AstoundSound_RTI_SetMaxFull3DVoiceCount(int count);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void AstoundSound_RTI_SortFull3DCullingList();
    }

    /// <summary>
    /// Marshalled by value with the default sequential layout, so field order, count and types must
    /// match the native structure; inserting or reordering a field shifts every later field on the
    /// native side. The int fields carry booleans as 0 or 1.
    /// </summary>
    public struct RTIParameter
    {
        public float azimuth;
        public float elevation;
        public float distance;
        public float mindistance;
        /// <summary>
        /// 1 selects the position fields below instead of azimuth and elevation; the filter sets it
        /// to 1.
        /// </summary>
        public int cartesian;
        public float mincartesiandistance;
        public float maxcartesiandistance;
        public float positionx;
        public float positiony;
        public float positionz;
        public int full3d;
        public int noisefloorreduction;
        public int spatialinterpolation;
        public int filtersmoothing;
        public int enablereverb;
        public float reverbcofactor;
        public int enhancedistanceeffect;
        public float priority;
        public int sortfull3dculling;
        /// <summary>
        /// Number of frames per channel in pfBuff, not the number of floats; for interleaved stereo
        /// it is data.Length / 2.
        /// </summary>
        public int totalsamples;
        /// <summary>
        /// Unmanaged buffer of interleaved samples that the in-place call reads and overwrites.
        /// </summary>
        public IntPtr pfBuff;
    }
}// public class AstoundSoundRTIAPIs : MonoBehaviour
