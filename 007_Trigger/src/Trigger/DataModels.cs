/*
 * Shared enums for the app: load and network error kinds, sound effect identifiers, product items
 * grouped by brand, toast messages and the app's top-level screen states.
 */
namespace Trigger
{
    /// <summary>
    /// None is pinned to 0, so a default-initialised ErrorType means no error.
    /// </summary>
    public enum ErrorType
    {
        None = 0,
        NoInternet,
        BadJSON,
        JSONReadTimeout,
        BadFile,
        BadGIF,
        BadFileNoInternet,
        ConnectionTimedOut,
        InsufficientDiskSpace,
        UnhandledCompressionFormat,
        DataVersionMismatch,
    };

    public enum LoopingSFXType
    {
        None = 0, // Signals the end of a looping SFX.
        Dalradex_AR_Explore,
        Dalradex_AR_Battle,
        Dalradex_AR_Social,
    }

    /// <summary>
    /// Items are numbered from 0 in declaration order, CEREAL_01 through GOGURT_10, so inserting an
    /// entry mid-list shifts the value of every later entry.
    /// </summary>
    public enum ProductItem
    {
        // MAKE SURE TO ADD IT TO THE ARRAY IN ProductController.cs
        CEREAL_01 = 0,
        CEREAL_02,
        CEREAL_03,
        CEREAL_04,
        CEREAL_05,
        CEREAL_06,

        CHEXMIX_01,
        CHEXMIX_02,
        CHEXMIX_03,

        GOGURT_01,
        GOGURT_02,
        GOGURT_03,
        GOGURT_04,
        GOGURT_05,
        GOGURT_06,
        GOGURT_07,
        GOGURT_08,
        GOGURT_09,
        GOGURT_10
    }

    public enum ProductType
    {
        CEREAL,
        CHEX_MIX,
        GOGURT,
        /// <summary>
        /// NONE comes last, so its value is 3, not 0.
        /// </summary>
        NONE
    }

    public enum SFXType
    {
        None = 0,
        Dalradex_UI_Down,
        Dalradex_Camera_Up,
        Dalradex_Exit_Down,
        Dalradex_Swipe_Left,
        Dalradex_Swipe_Right,
        Dalradex_Hotspot_Down,
        Dalradex_Evt_ArReveal,
        Dalradex_Evt_EndCard,
    }

    public enum ToastType
    {
        Saved,
        Copied,
    }

    public enum DalradexAppState
    {
        None,
        Load,
        Scan,
        AR,
        End,
        Transition,
    }

}  // Namespace: Trigger
