/*
 * Starts the game. Start registers the static instance and, if the scene has no CyteraLoader, runs
 * startup itself with an empty JSON string. Startup runs LoadAssets as a coroutine. LoadAssets
 * reads resource URLs and a camera-flip flag from the JSON and may rotate the camera plane's UVs.
 * It then waits for ResourceLoader to preload the bundle and picks the difficulty JSON: the
 * startup JSON, or a local "Difficulty" text resource when that is empty. Finally it passes that
 * JSON to GameManager.LoadStartupConfig. The two helper readers return a default or null instead
 * of throwing.
 */
using System.Collections;
using ZallaNo;
using LitJson;
using UnityEngine;

namespace JediTrainer
{
    public class JediFeature : AbstractRenneZoFeature
    {
        /// <summary>
        /// Bundle version passed through ResourceLoader.PreloadResources to
        /// CyteraLoader.LoadBundlePath.
        /// </summary>
        private const int RESOURCE_VERSION = 79;
        /// <summary>
        /// Keys read from the startup JSON in LoadAssets: a string array of bundle URLs and a
        /// boolean flag.
        /// </summary>
        public static string JSON_RESOURCE_PATHS = "resource_paths";
        public static string JSON_NEXUS_FLIP_FIX = "nexus_5x_flip";

        /// <summary>
        /// Assigned in Start, so Instance is null until a JediFeature has started.
        /// </summary>
        private static JediFeature _instance;

        public static JediFeature Instance {
            get
            {
                return _instance;
            }
        }

        public void Start()
        {
            _instance = this;

            // StartGame reads this flag to show the welcome-back message and clears it after the
            // first start screen, so it resets once per launch.
            GameManager.firstTimeShowingScreen = true;

            // Without a CyteraLoader nothing calls HandleFeatureStartup, so startup runs here with
            // empty JSON.
            if (FindObjectOfType(typeof(CyteraLoader)) == null)
            {
                Debug.Log("manually loading assets without wrapper");
                HandleFeatureStartup("");
            }
        }

        public override void HandleFeatureStartup(string json)
        {
            StartCoroutine(LoadAssets(json));
        }

        public IEnumerator LoadAssets(string json)
        {
            JsonData parsed = JsonMapper.ToObject(json);
            
			// Null when the key is missing, empty or malformed; PreloadResources then makes a
			// single load with a null URL.
			string[] resourceURLs = stringListFromJSONObject(parsed, JSON_RESOURCE_PATHS);


            // False unless the key holds a real JSON boolean true.
            bool flip_camera_image = booleanFromJSONObject(parsed, JSON_NEXUS_FLIP_FIX, false);
            Debug.Log("flip the camera image " + flip_camera_image.ToString());
            if (flip_camera_image == true)
            {

                CameraViewPlane cameraPlane = (CameraViewPlane)FindObjectOfType(typeof(CameraViewPlane));
                if (cameraPlane != null)
                {
                    Debug.Log("cameraPlane is not null, rotating 270");
                    cameraPlane.setUVTo270();
                }
            }
            
            ResourceLoader resourceLoader = FindObjectOfType<ResourceLoader>();
            // Yielding here holds back the difficulty load and game start until the bundle is
            // stored, so later ResourceLoader.Load calls have a bundle to read.
            yield return StartCoroutine(resourceLoader.PreloadResources(RESOURCE_VERSION, resourceURLs));


            string difficultyJson = json;
            // A non-empty startup JSON is used whole as the difficulty config; only an empty one
            // falls back to the local resource.
            if (string.IsNullOrEmpty(difficultyJson))
            {
                UnityEngine.ResourceRequest request = Resources.LoadAsync<TextAsset>("Difficulty");

                while (!request.isDone)
                {
                    yield return null;
                }

                // The typed load can yield no TextAsset, so an untyped load of the same name is
                // tried next.
                TextAsset difficultyText = request.asset as TextAsset;
                if (difficultyText == null)
                {
                    request = Resources.LoadAsync("Difficulty");
                    while (!request.isDone)
                    {
                        yield return null;
                    }

                    difficultyJson = (request.asset as TextAsset).text;
                }
                else
                {
                    difficultyJson = difficultyText.text;
                }
            }



            Debug.Log("Loaded assets - starting game");
            GameManager gameManager = FindObjectOfType<GameManager>();

            //perform game load

            gameManager.LoadStartupConfig(difficultyJson);

        }
        /// <summary>
        /// Any exception (missing key, value not a boolean, null json) is swallowed and def
        /// returned; e.g. a key holding the string "true" returns def.
        /// </summary>
        public bool booleanFromJSONObject(JsonData json, string index, bool def)
        {
            if (index != null)
            {
                try
                {
                    return (bool)json[index];
                }
                catch (System.Exception) { }
            }
            return def;
        }
        /// <summary>
        /// Returns null, not an empty array, when the key is missing or its array is empty, and
        /// also when any element fails the string cast; the exception is logged.
        /// </summary>
        public string[] stringListFromJSONObject(JsonData json, string index)
        {
            if (index != null)
            {
               
                try
                {
                    JsonData obj = json[index];
                    if (obj != null && obj.Count > 0)
                    {

                        int count = obj.Count;
                        string[] strings = new string[count];
                        for (int i = 0; i < count; i++)
                            strings[i] = (string)obj[i];
                        return strings;
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.Log("exception: " + ex.ToString());
                }
            }
            return null;
        }
    }
}
