/*
 * Holds one asset bundle in a static field shared by every instance. PreloadResources must finish
 * before Load, LoadAll or LoadResourceAsync, which read that field directly. It picks the bundle
 * name by platform and has CyteraLoader load it from each non-null URL in turn, or once with a
 * null URL when no list is given. It then stores the bundle CyteraLoader returns.
 */
using System.Collections;
using ZallaNo;
using UnityEngine;

namespace JediTrainer
{
    public class ResourceLoader : MonoBehaviour
    {
        protected static AssetBundle resources;

        public IEnumerator PreloadResources(int version, string[] resourceURLs)
        { 
			string resourcesString;
			if(Application.platform == RuntimePlatform.Android){
				resourcesString="jeditrainer_resources_android";
			}else{
				resourcesString="jeditrainer_resources";
			}
			
			if (resourceURLs != null)
			{
				Debug.Log("resourceURLs : " + resourceURLs);
				int len = resourceURLs.Length;
				// Each URL's load is awaited before the next one starts.
				for (int i = 0; i < len; ++i)
				{
					Debug.Log("resourceURL[" + i + "] = '" + resourceURLs[i] + "' ");
					if (resourceURLs[i] != null)
					{
						yield return StartCoroutine(CyteraLoader.LoadBundlePath(resourcesString, version, resourceURLs[i]));

					}
				}
			}
			else
			{
				Debug.Log("resourceURLs is null");
				yield return StartCoroutine(CyteraLoader.LoadBundlePath(resourcesString, version, null));
			}
            // Set after the loads whatever they achieved, so a failed load still overwrites any
            // earlier bundle with what GetBundle returns.
            resources = CyteraLoader.GetBundle(resourcesString);
        }

        public static Object Load(string name)
        {
            return resources.LoadAsset(name);
        }

        public static Object Load(string name, System.Type type)
        {
            return resources.LoadAsset(name, type);
        }
		
		public static Object[] LoadAll(System.Type type)
		{
			return resources.LoadAllAssets(type);
		}
		
        /// <summary>
        /// Polls once per frame until the async load finishes, then passes the asset to callback.
        /// </summary>
        public IEnumerator LoadResourceAsync(string name, System.Type type, System.Action<Object> callback)
        {
            AssetBundleRequest request = resources.LoadAssetAsync(name, type);
            while (!request.isDone)
            {
                yield return null;
            }
            callback(request.asset);
        }
    }
}
