/*
 * Gives the program one place to load assets from Resources or from asset bundles, and to copy
 * text assets to the persistent data path. At start it waits for SceneLauncher's startup JSON,
 * reads its version number and loads every bundle listed in resource_paths into _assetBundles,
 * then sets IsReady. A bundle load reuses a bundle already in that list with the same name, and
 * otherwise loads the file from StreamingAssets and adds it. A saved copy counts as current only
 * while the PlayerPrefs entry for its filename matches the startup version, so a new version makes
 * the Save methods write the files again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Trigger.Service
{
    public class LoaderService : Service<LoaderService>
    {
        public enum AssetType
        {
            Resources,
            AssetBundle
        }

        /// <summary>
        /// Plain serializable record. ToString turns bundle_id "core" and version 3 into "core v3",
        /// followed by a newline and the path.
        /// </summary>
        [Serializable]
        public class BundleResource
        {
            public string bundle_id;
            public int version;
            public string path;

            public override string ToString()
            {
                return bundle_id + " v" + version + "\n" + path;
            }
        }

        /// <summary>
        /// Prefix of every asset name looked up inside a bundle. For example, bundle "ui" with path
        /// "logo.prefab" becomes "assets/assetbundles/ui/logo.prefab".
        /// </summary>
        private const string OriginAssetPath = "assets/assetbundles";
        private static string BundleLoadOrigin { get { return Application.streamingAssetsPath; } }

        #region Service

        protected override void InitService()
        {
            StartCoroutine( LoadAssetBundles_Integration() );
        }

        /// <summary>
        /// Unload(true) also destroys objects already loaded from each bundle, so anything still
        /// using them loses those assets when this service is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            _assetBundles.ForEach( assetBundle =>
                                   {
                                       if ( assetBundle != null )
                                       {
                                           assetBundle.Unload( true );
                                       }
            } );
        }

        #endregion

        /// <summary>
        /// Set once every startup bundle has loaded; stays false if the integration coroutine
        /// throws.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Holds every bundle this service opened; OnDestroy unloads them. Lookups match on
        /// AssetBundle.name.
        /// </summary>
        private readonly List<AssetBundle> _assetBundles = new List<AssetBundle>();

        public bool UseBundleInEditor;
        public List<string> PreloadBundles;

        private void LoadAssetBundles()
        {
            foreach ( var bundle in PreloadBundles )
            {
                _assetBundles.Add( AssetBundle.LoadFromFile( BundleLoadOrigin + "/" + bundle ) );
            }

            IsReady = true;
        }

        #region StartupJson Integration

        /// <summary>
        /// Stays 0 unless startup_json carries a version. HasSaved compares against it, so version
        /// checks made before IsReady use 0.
        /// </summary>
        private int _assetsVersion;

        /// <summary>
        /// Polls once per frame until SceneLauncher exposes StartupJson, so it can start before the
        /// launcher has one.
        /// </summary>
        private IEnumerator LoadAssetBundles_Integration()
        {
            while ( SceneLauncher.Instance.StartupJson == null )
            {
                Debug.Log( "Waiting for startup_json to be passed ..." );
                yield return null;
            }

            if ( SceneLauncher.Instance.StartupJson.fields.ContainsKey( "version" ) )
            {
                _assetsVersion = SceneLauncher.Instance.StartupJson.ToInt( "version" );
            }
            else
            {
                Debug.LogWarning( "No version was passed in startup_json!" );
            }

            // A missing or empty resource_paths field is fatal: the exception ends the coroutine
            // and IsReady never becomes true.
            string[] resourcePaths = SceneLauncher.Instance.StartupJson.ToArray<string>( "resource_paths" );
            if ( resourcePaths == null || resourcePaths.Length < 1 )
            {
                throw new Exception( "Invalid resource_paths field in startup_json passed!" );
            }

            foreach ( var path in resourcePaths )
            {
                var temp = path.Replace( "file://", string.Empty );

                var assetBundle = AssetBundle.LoadFromFile( temp );
                if ( assetBundle == null )
                {
                    throw new Exception( "Unable to load asset bundle at: " + temp );
                }

                _assetBundles.Add( assetBundle );
                Debug.Log( "Loaded asset bundle from: " + temp );
            }

            IsReady = true;
        }

        #endregion

        #region Load Methods

        public T LoadFromResources<T>( string path ) where T : UnityEngine.Object  
        {
            return Resources.Load<T>( path );
        }

        public void LoadFromResourcesAsync<T>( string path, Action<T> onComplete) where T : UnityEngine.Object 
        {
            StartCoroutine( LoadingFromResources( path, onComplete ) );
        }
        
        /// <summary>
        /// Public so a caller can also yield on it directly. The as-cast gives null if the asset is
        /// missing or is not a T.
        /// </summary>
        public IEnumerator LoadingFromResources<T>( string path, Action<T> onComplete ) where T : UnityEngine.Object 
        {
            ResourceRequest request = Resources.LoadAsync<T>( path );

            while ( !request.isDone )
            {
                yield return null;
            }

            onComplete( request.asset as T );
        }

        #endregion

        #region Bundle Load Methods

        /// <summary>
        /// A bundle opened here stays in _assetBundles for later calls until OnDestroy unloads it.
        /// </summary>
        public T LoadFromBundle<T>( string path, string bundle ) where T : UnityEngine.Object 
        {
            AssetBundle bundleToUse = _assetBundles.FirstOrDefault( loaded => loaded.name == bundle );
            if (bundleToUse == null)
            {
                bundleToUse = AssetBundle.LoadFromFile(BundleLoadOrigin + "/" + bundle);
                if (bundleToUse != null)
                {
                    _assetBundles.Add(bundleToUse);
                }
            }

            return bundleToUse.LoadAsset<T>( OriginAssetPath + "/" + bundle + "/" + path );
        }

        public void LoadFromBundleAsync<T>( string path, string bundle, Action<T> onComplete) where T : UnityEngine.Object
        {
            StartCoroutine( LoadingFromBundle( path, bundle, onComplete ) );
        }

        /// <summary>
        /// Same lookup as LoadFromBundle, but both the bundle file and the asset load without
        /// blocking and are polled once per frame. onComplete gets null when the asset is absent or
        /// not a T.
        /// </summary>
        private IEnumerator LoadingFromBundle<T>( string path, string bundle, Action<T> onComplete ) where T : UnityEngine.Object 
        {
            AssetBundle bundleToUse = _assetBundles.FirstOrDefault( loaded => loaded.name == bundle );
            if ( bundleToUse == null )
            {
                AssetBundleCreateRequest createReq = AssetBundle.LoadFromFileAsync( BundleLoadOrigin + "/" + bundle );

                while (!createReq.isDone)
                {
                    yield return null;
                }

                bundleToUse = createReq.assetBundle;
                if ( bundleToUse != null )
                {
                    _assetBundles.Add( bundleToUse );
                }
            }

            AssetBundleRequest request = bundleToUse.LoadAssetAsync<T>( OriginAssetPath + "/" + bundle + "/" + path );
            while ( !request.isDone )
            {
                yield return null;
            }

            onComplete( request.asset as T );
        }

        #endregion

        #region Save methods

        /// <summary>
        /// True only if the file exists and its recorded version equals _assetsVersion. A file on
        /// disk with an older or missing record counts as unsaved, so Save overwrites it.
        /// </summary>
        public bool HasSaved( string filename )
        {
            return File.Exists( GetSavedLocation( filename ) ) && IsVersionCached(filename);
        }

        public string GetSavedLocation( string filename )
        {
            // The platform separator. Both slash kinds are rewritten to it, so "sub\\a.txt" on a
            // '/' platform ends as ".../sub/a.txt".
            char separator = Path.DirectorySeparatorChar;
            string slash = separator.ToString();

            // The replacements run over the whole string, persistentDataPath included.
            string path = Application.persistentDataPath + slash + filename;
            path = path.Replace( "/", slash );
            path = path.Replace( "\\", slash );

            return path;
        }

        /// <summary>
        /// Returns the saved path without loading anything when a current copy exists. Otherwise
        /// Save returns the path, or an empty string if no TextAsset was found.
        /// </summary>
        public string SaveFromResources( string path, string filenameToSave )
        {
            if ( HasSaved( filenameToSave ) )
            {
                return GetSavedLocation( filenameToSave );
            }

            return Save( LoadFromResources<TextAsset>( path ), filenameToSave );
        }

        /// <summary>
        /// If a current copy exists, onComplete runs before this method returns. Otherwise it runs
        /// after the asynchronous load, with an empty string when the asset was not found.
        /// </summary>
        public void SaveFromResourcesAsync( string path, string filenameToSave, Action<string> onComplete )
        {
            if ( HasSaved( filenameToSave ) )
            {
                onComplete.Invoke( GetSavedLocation( filenameToSave ) );
                return;
            }

            LoadFromResourcesAsync<TextAsset>( path, resource => { onComplete.Invoke( Save( resource, filenameToSave ) ); } );
        }

        public string SaveFromBundle( string path, string bundle, string filenameToSave )
        {
            if ( HasSaved( filenameToSave ) )
            {
                return GetSavedLocation( filenameToSave );
            }

            return Save( LoadFromBundle<TextAsset>( path, bundle ), filenameToSave );
        }

        public void SaveFromBundleAsync( string path, string bundle, string filenameToSave, Action<string> onComplete )
        {
            if ( HasSaved( filenameToSave ) )
            {
                onComplete.Invoke( GetSavedLocation( filenameToSave ) );
                return;
            }

            LoadFromBundleAsync<TextAsset>( path, bundle, asset => { onComplete.Invoke( Save( asset, filenameToSave ) ); } );
        }

        /// <summary>
        /// The version is recorded only after the bytes are written, so a failed write leaves the
        /// file counted as unsaved.
        /// </summary>
        public string Save( TextAsset asset, string filenameToSave )
        {
            if ( asset == null )
            {
                Debug.LogError( "Could not load TextAsset to save to disk!" );
                return string.Empty;
            }

            var savedLocation = GetSavedLocation( filenameToSave );
            if ( !HasSaved( filenameToSave ) )
            {
                File.WriteAllBytes( savedLocation, asset.bytes );
                SaveCachedVersion( filenameToSave );
            }

            return savedLocation;
        }

        /// <summary>
        /// Both calls act on the whole application, not only on the assets this service loaded.
        /// </summary>
        public void Cleanup()
        {
            Debug.Log("Cleaning up ...");

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        #endregion

        #region PlayerPrefs Caching

        /// <summary>
        /// Keyed by the bare filename, so every save under the same filename shares one version
        /// record.
        /// </summary>
        private bool IsVersionCached( string filename )
        {
            if ( !PlayerPrefs.HasKey( filename ) )
            {
                return false;
            }

            return PlayerPrefs.GetInt( filename ) == _assetsVersion;
        }

        /// <summary>
        /// PlayerPrefs.Save writes the record to storage now instead of waiting for the application
        /// to quit.
        /// </summary>
        private void SaveCachedVersion( string filename )
        {
            PlayerPrefs.SetInt( filename, _assetsVersion );
            PlayerPrefs.Save();
        }

        private void ClearCachedVersion( string filename )
        {
            PlayerPrefs.DeleteKey( filename );
            PlayerPrefs.Save();
        }

        #endregion
    }
}
