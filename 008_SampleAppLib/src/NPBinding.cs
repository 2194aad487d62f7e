using UnityEngine;
using VoxelBusters.NativePlugins;
using System;
using VoxelBusters.DesignPatterns;

[RequireComponent(typeof(PlatformBindingHelper))]
public class NPBinding : SingletonPattern<NPBinding>
{	
    #region Static Properties
    private static MediaLibrary mediaLibrary;
    public static MediaLibrary MediaLibrary
    {
        get 
        {
            if(Instance == null)
                return null;

            if (mediaLibrary == null)
                mediaLibrary  = Instance.CachedGameObject.GetComponent<MediaLibrary>();

            return mediaLibrary; 
        }   
    }

    private static Sharing sharing;
    public static Sharing Sharing
    {
        get 
        {
            if(Instance == null)
                return null;
            
            if (sharing == null)
                sharing  = Instance.CachedGameObject.GetComponent<Sharing>(); 

            return sharing;     
        }   
    }
    #endregion
	
	#region Unity Methods
	protected override void Init ()
	{
		base.Init();

		//Dont proceed if instance is not same ass current object
		if(instance != this)
			return;

		mediaLibrary    = this.AddComponentBasedOnPlatform<MediaLibrary>();
        sharing         = this.AddComponentBasedOnPlatform<Sharing>();
	}
	#endregion
	
	//--------------------------------------------------
	// Utility Methods
	//--------------------------------------------------
	T AddComponentBasedOnPlatform<T>() where  T : MonoBehaviour
	{
		//Find types
		Type 	_dataType   = typeof(T);

		string  _baseName   = _dataType.ToString();
		string 	_className	= null;
		
		#if UNITY_IOS
		
        _className	= string.Concat(_baseName, "IOS");
	
		#elif UNITY_ANDROID
		
		_className	= string.Concat(_baseName, "Android");
		
		#endif
		
		if(!string.IsNullOrEmpty(_className))
		{
			Type  _newType = _dataType.Assembly.GetType(_className, false);
			
			return CachedGameObject.AddComponent(_newType) as T;
		}
		else
			return CachedGameObject.AddComponent<T>();
	}
}
