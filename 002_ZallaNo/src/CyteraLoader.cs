/*
 * Loads a feature packaged as Unity asset bundles and runs its start scene. A startup config sets
 * the shared app list and asset root. A launch config then names an app id and startup JSON. The
 * matching app entry drives a coroutine that loads the bundle, switches to the start scene, hands
 * the startup JSON to the scene's AbstractRenneZoFeature and hides the loading screen once the
 * feature reports loaded. LoadStartupConfig must run before LaunchFeature, because app lookups
 * read the list it sets. Closing returns to the Loader scene and unloads every tracked bundle.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace ZallaNo {

	public class CyteraLoader:MonoBehaviour {
		
		public static string LOADER_VERSION = "1.0.0";
		
		
		//////////////////////////////////////////////////////////////////
		// Singleton Instance implementation /////////////////////////////
		//////////////////////////////////////////////////////////////////
		private static CyteraLoader _instance;	

		/// <summary>
		/// Lazily creates a GameObject with this component if no instance exists yet. AddComponent
		/// runs Awake, which registers the new component as _instance.
		/// </summary>
		public static CyteraLoader Instance 
		{
			get
			{
				if (_instance == null)
				{
					Debug.Log ("Creating CyteraLoader");
					GameObject obj = new GameObject("CyteraLoader");
					_instance = obj.AddComponent<CyteraLoader>();
				}
				return _instance;
			}
		
		}
		
		// protected members
		protected static JsonData app_configs = null;
		/// <summary>
		/// Base location for bundles. It is empty until a startup config sets it, and then falls
		/// back to the streaming assets path.
		/// </summary>
		protected static string root_uri = "";
		protected LoadingScreen loadingScreen;
		/// <summary>
		/// Every bundle loaded so far, found again by the name set at load time. It is static, so
		/// it is shared across scene changes.
		/// </summary>
		protected static List<AssetBundle> loadedBundles = new List<AssetBundle>();
		
		//////////////////////////////////////////////////////////////////
		// support for static reference to initialzed instance ///////////
		//////////////////////////////////////////////////////////////////
		// Use this for initialization
		void Awake () 
		{
			Debug.Log("Loading version: " + LOADER_VERSION);
			// The screen is kept awake for as long as the loader lives.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;  

			// The first loader survives scene loads. Any later copy, such as one placed in a
			// reloaded scene, destroys its own GameObject at once.
			if (_instance == null)
			{
				Debug.Log("instance was null");
				DontDestroyOnLoad(this.gameObject);
				_instance = this;
				
				// The LoadingScreen must sit on the same GameObject, or later enable and disable
				// calls have nothing to act on.
				loadingScreen = this.GetComponent<LoadingScreen>(); // grab loading screen for activation/deactivation
			} 
			else if (_instance != this)
			{
				Debug.Log("remove existing");
				DestroyImmediate(this.gameObject);
			}
		}
		//////////////////////////////////////////////////////////////////
		// protected methods /////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////
		private void listAllFiles(string directory)
		{
			// Logs the files first, then recurses into each subdirectory. A directory that does
			// not exist logs only its own header line.
			Debug.Log("=> " + directory + "/");
			if (Directory.Exists(directory))
			{
				string[] files = System.IO.Directory.GetFiles(directory);
				for (int i = 0 ; i < files.Length ; i++) {
					Debug.Log(" - " + files[i] + " ... ");
				}

				string[] dirs = System.IO.Directory.GetDirectories(directory);
				for (int i = 0 ; i < dirs.Length ; i++) {
					listAllFiles(dirs[i]);
				}
			}
		}
			
		// Use this for initialization
		IEnumerator Start () 
		{
			Debug.Log("Wrapper - Start");
			Debug.Log("Application.platform: " + Application.platform);
			Debug.Log("Application.platform iphone: " + (Application.platform == RuntimePlatform.IPhonePlayer));
			
			// The default configs under configs/ are loaded only when test.json exists in
			// streaming assets. Otherwise Start does nothing and waits for configs to arrive from
			// outside.
			if ( File.Exists( Application.streamingAssetsPath + "/test.json" )) {
				Debug.Log("test default file is present - load");
				string config_folder = Path.Combine(Application.streamingAssetsPath, "configs");
				string toLoad = Path.Combine( config_folder, "default.json");
				Debug.Log("toLoad 1: " + toLoad);
				string startupConfig = File.ReadAllText( toLoad );
				Debug.Log("startupConfig: " + startupConfig);
				LoadStartupConfig( startupConfig );
				
				
				string configPath = Path.Combine( config_folder, "launch_default.json");
				Debug.Log("toLoad 2: " + configPath);
				string defaultFeatureConfig = File.ReadAllText( configPath );
				Debug.Log("defaultFeatureConfig: " + configPath);
				LaunchFeature( defaultFeatureConfig );
				
				yield return null;
			}
		}
		
		///////////////////////////////////////////////////////////////////////
		// general functions for Zallano ///////////////////////////////
		///////////////////////////////////////////////////////////////////////
	
		public void LoadStartupConfig(string json)
		{
			Debug.Log("LoadStartupConfig: " + json);
			JsonData config = JsonMapper.ToObject(json);
			// Only the app_configs array inside wrapper_config is kept. LaunchFeature searches it
			// later by id.
			app_configs = config[JSON_WRAPPER_CONFIG][JSON_APP_CONFIGS];
			if ( config[JSON_WRAPPER_CONFIG].Keys.Contains(JSON_WRAPPER_ASSET_ROOT_URI) ) {
				root_uri = config[JSON_WRAPPER_CONFIG][JSON_WRAPPER_ASSET_ROOT_URI].ToString();	
			}			
			// Without asset_root_uri, bundles resolve against the streaming assets path.
			if ( String.IsNullOrEmpty( root_uri) ) {
				root_uri = Application.streamingAssetsPath;
			}
			
			Debug.Log("Application.streamingAssetsPath: " + Application.streamingAssetsPath);
		}
    
		public void LaunchFeature(string launch_json)
		{
			Debug.Log("Wrapper - LaunchFeature : " + launch_json);
			JsonData launch_info = JsonMapper.ToObject(launch_json);
			// The app id and startup block both come from launch_config.
			string app_id = launch_info[JSON_LAUNCH_CONFIG][JSON_APP_ID].ToString();
			JsonData startup_cfg = launch_info[JSON_LAUNCH_CONFIG][JSON_CONFIG_STARTUP];
			// The loading screen is shown before the load begins. FeatureLoaded or auto_load hides
			// it again.
			loadingScreen.enabled = true;
			// The startup block is serialized back to a JSON string so it can have tokens
			// substituted and be handed to the feature as text.
			LoadAppWithConfig(app_id, JsonMapper.ToJson(startup_cfg) );
		}

		public void CloseFeature()
		{
			StartCoroutine( UnloadFeature() );
		}
		
		IEnumerator UnloadFeature()
		{
			Debug.Log("Wrapper - Closing Feature");
			loadingScreen.enabled = true;
			// The Loader scene is requested before the bundles are unloaded. The short wait below
			// gives the switch time before native close is invoked.
			UnityEngine.Application.LoadLevel("Loader");
			
			UnloadBundles();
			yield return new WaitForSeconds(0.25f);
			
			NativeLayerController.Instance.CloseFeature();
		}
		
		protected static void UnloadBundles()
		{
			foreach (AssetBundle bundle in loadedBundles) {
				// Unload(false) frees the bundle data but leaves any objects already loaded from
				// it alive.
				bundle.Unload(false);
			}
			loadedBundles = new List<AssetBundle>();
		}
		
		public void LoadAppWithConfig(string app_id, string startup_json)
		{
			Debug.Log ("LoadAppWithConfig: " + app_id + ", startup: " + startup_json);
			// replace startup json in case of streaming assets path
			startup_json = startup_json.Replace(STREAMING_ASSETS_SUBSTITUTION, Application.streamingAssetsPath);
			Debug.Log ("after substitution: " + startup_json);
			
			// The first entry whose id equals app_id is launched, and any later duplicate ids are
			// ignored.
			for (int i = 0 ; i < app_configs.Count; i++)
			{
				Debug.Log ("config [" + i + "] = " + app_configs[i]);
				
				if ( (string)app_configs[i][JSON_CONFIG_APP_ID_KEY] == app_id )
				{
					Debug.Log ("launching");
					StartCoroutine( LaunchApplication(app_configs[i], startup_json) );
					return;
				}
			}
			// With no match, the load is abandoned and the native layer is asked to close the
			// feature.
			Debug.LogError("No application found with id: " + app_id);
			NativeLayerController.Instance.CloseFeature();
		}
		
		
		public static IEnumerator LoadBundle(string bundle_id, int version) 
		{
			// Passing a null path makes LoadBundlePath build the location from root_uri.
			return LoadBundlePath( bundle_id, version, null );
		}
		
		public static IEnumerator LoadBundlePath(string bundle_id, int version, string absolutePath) 
		{
			// Loading is skipped if a bundle with this id is already tracked, so a second request
			// for the same id is a no-op.
			if(GetBundle(bundle_id)!=null)
			{
				yield break;
			}
			string toLoad = null;
			if (absolutePath != null)
			{
				toLoad = absolutePath;
			} 
			else
			{
				const string BUNDLE_EXT = ".unity3d";
				if ( String.IsNullOrEmpty( root_uri) ) {
					root_uri = Application.streamingAssetsPath;
				}
				toLoad = Path.Combine(root_uri, bundle_id) + BUNDLE_EXT;
				if (Application.platform != RuntimePlatform.Android) {
					toLoad = "file://" + toLoad;
				}
			}
			
			Debug.Log ("Loading bundle from: " + toLoad);
			// The version number selects the cached copy. The same path with a higher version
			// triggers a fresh download.
			WWW webRequest = WWW.LoadFromCacheOrDownload( toLoad, version );
			yield return webRequest;
	
			AssetBundle loaded = webRequest.assetBundle;
			// A failed load is logged and not tracked, so a later request for the same id tries
			// again.
			if (loaded == null)
			{
				Debug.LogError("Failed to load bundle from: " + toLoad + " " + webRequest.error);
				yield break;
			}
			// Naming the bundle after its id is what lets GetBundle find it later.
			loaded.name = bundle_id;
			loadedBundles.Add(loaded);
			yield return null;
			Debug.Log ("Loaded bundle");
		}
	
		/// <summary>
		/// Linear search by name, returning null when no bundle matches.
		/// </summary>
		public static AssetBundle GetBundle(string bundle_id) 
		{
			foreach (AssetBundle bundle in loadedBundles) 
			{
				if ( bundle.name == bundle_id) {
					return bundle;
				}
			}
			return null;
		}
	
		IEnumerator LaunchApplication(JsonData app, string startup_json)
		{
			Debug.Log("launch application: " + app + " | " + startup_json);
			
			// Only the first bundle id is used, together with the app's single version number.
			string bundleID = (string)app[JSON_WRAPPER_BUNDLE_IDS][0];
			int appVersion = (int)app[JSON_WRAPPER_BUNDLE_VERSION];
			
			bool autoLoaded = false;
			if (app.Keys.Contains(JSON_WRAPPER_AUTO_LOAD_KEY)) {
				autoLoaded = (bool)app[JSON_WRAPPER_AUTO_LOAD_KEY];				
			}
				
			// Each listed path is tried in order under the same bundle id. Once one succeeds, the
			// already-loaded check ends the remaining attempts, so the first path that loads wins.
			string[] pathsArray = stringListFromJSONObject(app, JSON_WRAPPER_BUNDLE_PATHS);
			if (pathsArray != null)
			{
				int count = pathsArray.Length;
				for (int i=0; i<count;i++) 
				{
					string path = pathsArray[i];
					if ( path != null) {
						yield return Instance.StartCoroutine(LoadBundlePath(bundleID, appVersion, path));
					}
				}				
			}
			else 
			{
			
				yield return Instance.StartCoroutine(LoadBundlePath(bundleID, appVersion, null));
			}
			// The start scene comes from the app entry's start_scene field, and the coroutine
			// polls until the scene has fully loaded.
			AsyncOperation operation = UnityEngine.Application.LoadLevelAsync(app["start_scene"].ToString());
			while (!operation.isDone) 
			{
				yield return null;
			}
			// yield to make sure a frame is rendered
			yield return null;
			// Three extra frames pass before the feature component is searched for.
			yield return null;
			yield return null;
			
			// Only the first AbstractRenneZoFeature found receives the startup JSON. If the scene
			// has none, the JSON is dropped.
			AbstractRenneZoFeature monoBehavior = (AbstractRenneZoFeature) FindObjectOfType( typeof(AbstractRenneZoFeature) );
			if ( monoBehavior != null )
			{
				monoBehavior.HandleFeatureStartup( startup_json );
			}
			yield return null;
			// With auto_load true, the loading screen is hidden here. Otherwise the feature must
			// call HandleFeatureLoaded itself.
			if ( autoLoaded)
			{
				FeatureLoaded();
			}
			yield return null;
		}

		public void FeatureLoaded()
		{
			loadingScreen.enabled = false;
		}

		/// <summary>
		/// Returns the named array as strings. A null index or an empty array gives null, and so
		/// does any exception while reading, which is swallowed. Callers then fall back to the
		/// root_uri path.
		/// </summary>
		public string[] stringListFromJSONObject(JsonData json, string index)
		{
				if (index != null)
				{
					try
					{
						JsonData stringList = json[index];
						if (stringList != null && stringList.Count > 0)
						{
							int count = stringList.Count;
							string[] pathsArray = new string[count];
							for (int i = 0; i < count; ++i)
							{
								pathsArray[i] = (string) stringList[i];
							}
							return pathsArray;
						}							
					} catch (Exception)
					{}
				}

				return null;
		}
		/******************************************************************************************************/
		/*** Communication                                                                                   ***/
		/******************************************************************************************************/
		public void sendAnalyticsEvent(string eventName, string jsonPackage)
		{
			NativeLayerController.Instance.sendAnalyticsEvent(eventName, jsonPackage);
		}
		
		public void sendFeatureMessage(string message)
		{
			NativeLayerController.Instance.sendFeatureMessage(message);
		}
		
		/// <summary>
		/// Incoming messages go to the first AbstractRenneZoFeature in the scene, and only a log
		/// line records a missing one.
		/// </summary>
		public void receiveFeatureMessage(string message)
		{
			AbstractRenneZoFeature monoBehavior2 = (AbstractRenneZoFeature) FindObjectOfType( typeof(AbstractRenneZoFeature) );
			if ( monoBehavior2 != null)
			{
				monoBehavior2.receiveFeatureMessage(message);
			}
			else
			{
				Debug.Log ("CyteraLoader: no feature available");	
			}
		}
		
		#region JSON Helpers
		public static JsonData getJsonAsJsonData(JsonData json, string key, JsonData def)
		{
			// Each getter returns def when json is null, the key is absent or the value has the
			// wrong JSON type.
			if ( json != null && ((IDictionary)json).Contains(key) ){
				return json[key];
			}
			return def;

		}
		
		public static double getJsonAsDouble(JsonData json, string key, double def)
		{
			if ( json != null && ((IDictionary)json).Contains(key) ) {
				JsonData data = json[key];
				if ( data!=null &&  data.IsDouble ) {
					return (double)json[key];
				}
			}
			return def;
		}

		public static float getJsonAsFloat(JsonData json, string key, float def)
		{
			// The double is narrowed to float, so precision beyond float range is lost.
			return (float)getJsonAsDouble(json, key, def);
		}

		public static bool getJsonAsBool(JsonData json, string key, bool def)
		{
			if ( json != null && ((IDictionary)json).Contains(key) )
			{
				JsonData data = json[key];
				if (data != null && data.IsBoolean) {
					return (bool)json[key];
				}
			}
			return def;
		}

		public static int getJsonAsInt(JsonData json, string key, int def)
		{
			if ( json != null && ((IDictionary)json).Contains(key) )
			{
				JsonData data = json[key];
				// Only values LitJson parsed as int count. A long or double here returns def.
				if ( data != null && data.IsInt) {
					return (int)data;
				}
			}
			return def;
		}

		public static string getJsonAsString(JsonData json, string key, string def)
		{
			if ( json != null && ((IDictionary)json).Contains(key)  )
			{
				JsonData data = json[key];
				if ( data != null && data.IsString ) {
					return (string)json[key];
				}
			}
			return def;
		}
		
		public static long getJsonAsLong( JsonData json, string key, long def)
		{
			// Accepts both long and int values and widens an int to long.
			if ( json != null && ((IDictionary)json).Contains(key) )
			{
				JsonData data = json[key];
				if ( data != null) 
				{
					if ( data.IsLong) 
					{
						return (long)data;
					}
					else if (data.IsInt) {
						return (int)data;
					}
				}
			}
			return def;
		}
		#endregion
		/// <summary>
		/// Key names used to read the startup and launch configs.
		/// </summary>
		public static string JSON_LAUNCH_CONFIG = "launch_config";
		public static string JSON_WRAPPER_CONFIG = "wrapper_config";
		public static string JSON_WRAPPER_ASSET_ROOT_URI = "asset_root_uri";
		public static string JSON_WRAPPER_BUNDLE_IDS = "bundle_ids";
		public static string JSON_WRAPPER_BUNDLE_VERSION = "version";
		public static string JSON_WRAPPER_BUNDLE_PATHS  = "bundle_paths";
		
		public static string JSON_CONFIG_STARTUP = "startup_json";
		public static string JSON_APP_ID = "app_id";
		public static string JSON_APP_CONFIGS = "app_configs";
		public static string JSON_CONFIG_APP_ID_KEY = "id";
		public static string JSON_WRAPPER_AUTO_LOAD_KEY = "auto_load";
		
		
		public static string STREAMING_ASSETS_SUBSTITUTION = "%STREAMING%ASSETS%PATH%";


	}
}
