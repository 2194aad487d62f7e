/*
 * Loads the landmark data once at service start by trying three sources in turn: a web download,
 * then a JSON file cached under the persistent data path, then a JSON string embedded in this
 * class. LoadLatest, LoadCached and LoadDefault each hand a DataConfig to LoadJson, which starts
 * the matching coroutine, and a null result in one step's callback starts the next step. A
 * successful web load rewrites the cache file, so a later cache fallback reads the most recent
 * downloaded text. Whichever step succeeds stores the parsed result in Landmarks and sets IsReady,
 * so callers should check IsReady before reading Landmarks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Trigger.Service
{
    public class DataService : Service<DataService>
    {
        /// <summary>
        /// Chooses which coroutine LoadJson starts; the loaders themselves decide which file,
        /// string or address they actually read.
        /// </summary>
        public enum DataLocation
        {
            Resources,
            Web,
            Cache
        }

        /// <summary>
        /// Serializable so Unity stores and shows LandmarksConfig's fields as part of this
        /// component.
        /// </summary>
        [Serializable]
        public class DataConfig
        {
            public DataLocation LoadMethod;
            public string Path;

            /// <summary>
            /// LoadJson branches on LoadMethod; how Path is used depends on the loader it picks.
            /// </summary>
            public DataConfig(string path, DataLocation loadMethod)
            {
                Path = path;
                LoadMethod = loadMethod;
            }
        }

        /// <summary>
        /// Starts false and is only ever set to true, so a later success just replaces Landmarks.
        /// </summary>
        public bool IsReady { get; private set; }
        /// <summary>
        /// Null until IsReady turns true; then holds what JsonUtility produced from the source that
        /// succeeded.
        /// </summary>
        public Landmarks Landmarks { get; private set; }

        /// <summary>
        /// Public, so Unity serializes it and an inspector value replaces this initializer.
        /// LoadJson sends every Web request to this address.
        /// </summary>
        public string WebPath = "https://content.example/api/downloadasset/app/location_config";

        /// <summary>
        /// Source for the first load step. Because LoadMethod is Web, LoadJson routes it to
        /// LoadJsonFromWeb with WebPath as the address.
        /// </summary>
        public DataConfig LandmarksConfig = new DataConfig( "https://content.example/api/downloadasset/app/location_config", DataLocation.Web );

        /// <summary>
        /// The last fallback, parsed by LoadJsonFromDefault. It is one object whose Locations array
        /// has 24 entries, each with a name, a location string of two comma-separated numbers, a
        /// threshold, a display value of near or far, and a from_time/to_time pair. The last four
        /// entries use time windows different from the rest, and one uses a threshold of 1500
        /// instead of 3000. JsonUtility fills only the fields the Landmarks type declares.
        /// </summary>
        private static string locations_default = "{ \n" + "\"Locations\" : [{ \n" + "\"name\" : \"SydneyHarbourBridge\", \n" + "\"location\" : \"-33.861,151.221\", \n" + "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" +
                                                  "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"GoldenGateBridge\", \n" + "\"location\" : \"37.807,-122.469\", \n" + "\"threshold\" : 3000, \n" +
                                                  "\"display\" : \"near\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"LondonEye\", \n" + "\"location\" : \"51.501,-0.124\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"HollywoodSign\", \n" + "\"location\" : \"34.127,-118.326\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"EiffelTower\", \n" + "\"location\" : \"48.862,2.288\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"GrandCanyon\", \n" + "\"location\" : \"36.061,-112.109\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"CentralPark\", \n" + "\"location\" : \"40.781,-73.966\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"VictoriaHarbour\", \n" + "\"location\" : \"22.294,114.169\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"MerlionPark\", \n" + "\"location\" : \"1.286,103.854\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"SchlossCharlottenburg\", \n" + "\"location\" : \"52.520, 13.295\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"YoyogiPark\", \n" + "\"location\" : \"35.672,139.694\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"NiagaraFalls\", \n" + "\"location\" : \"43.083,-79.078\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"MemorialdeAmericaLatina\", \n" + "\"location\" : \"-23.527,-46.663\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"LumpiniPark\", \n" + "\"location\" : \"13.729,100.542\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"GranVia\", \n" + "\"location\" : \"40.420,-3.706\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"PiazzadelDuomo\", \n" + "\"location\" : \"43.773,11.255\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"GamlaStan\", \n" + "\"location\" : \"59.325,18.071\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"HaPenneyBridge\", \n" + "\"location\" : \"53.346,-6.263\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"CopacabanaBeach\", \n" + "\"location\" : \"-22.973,-43.185\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"CNTower\", \n" + "\"location\" : \"43.638,-79.388\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1504054801, \n" + "\"to_time\" : 1504659601 \n" + "}, \n" + "{ \n" + "\"name\" : \"EasterIsland\", \n" + "\"location\" : \"-27.125,-109.276\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"far\", \n" + "\"from_time\" : 1503363601, \n" + "\"to_time\" : 1504054801 \n" + "}, \n" + "{ \n" + "\"name\" : \"Serengeti\", \n" + "\"location\" : \"-2.832,34.997\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1503363601, \n" + "\"to_time\" : 1504054801 \n" + "}, \n" + "{ \n" + "\"name\" : \"Location\", \n" + "\"location\" : \"34.100,-118.300\", \n" +
                                                  "\"threshold\" : 1500, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1503882000, \n" + "\"to_time\" : 1535529600 \n" + "}, \n" + "{ \n" + "\"name\" : \"BestBuy\", \n" + "\"location\" : \"34.035805, -118.439931\", \n" +
                                                  "\"threshold\" : 3000, \n" + "\"display\" : \"near\", \n" + "\"from_time\" : 1503882000, \n" + "\"to_time\" : 1535529600 \n" + "} \n" + "]}";

        #region Service
        /// <summary>
        /// Starts the fallback chain. The web step waits across frames, so IsReady may still be
        /// false when this returns.
        /// </summary>
        protected override void InitService()
        {
            LoadLatest();
        }
        #endregion

        /// <summary>
        /// Third and last step. The parsed text is the embedded locations_default string, not a
        /// file at the Resources path in this DataConfig. That coroutine never yields a frame, so
        /// this callback runs before StartCoroutine returns.
        /// </summary>
        private void LoadDefault()
        {
            Debug.Log( "DATASERVICE LoadDefault" );

            LoadJson<Landmarks>( new DataConfig( "landmark/locations_default.json", DataLocation.Resources ), landmarks => { Debug.Log( "DATASERVICE LoadDefault landmark" );
                                                                                                                             // A null result here has no further source to fall
                                                                                                                             // back to, so the callback throws and IsReady stays
                                                                                                                             // false.
                                                                                                                             if ( landmarks != null )
                                                                                                                             {
                                                                                                                                 Debug.Log( "DEFAULT IsReady " + IsReady );
                                                                                                                                 Landmarks = landmarks;
                                                                                                                                 IsReady = true;
                                                                                                                             }
                                                                                                                             else
                                                                                                                             {
                                                                                                                                 throw new NotImplementedException( "TODO catch no json ANYWHERE!" );
                                                                                                                             }
            } );
        }

        /// <summary>
        /// Second step, reached when the web step reports null. LoadJsonFromCache reads
        /// locations_cache.json under persistentDataPath, the file LoadJsonFromWeb writes, and
        /// finishes without waiting a frame.
        /// </summary>
        private void LoadCached()
        {
            Debug.Log( "DATASERVICE LoadCached" );

            LoadJson<Landmarks>( new DataConfig( Application.persistentDataPath + "/locations_cache.json", DataLocation.Cache ), landmarks => { Debug.Log( "DATASERVICE LoadCached landmark" );
                                                                                                                                               // Null covers a missing file, an empty file and
                                                                                                                                               // unparsable text; each of these moves on to the
                                                                                                                                               // embedded default.
                                                                                                                                               if ( landmarks != null )
                                                                                                                                               {
                                                                                                                                                   Debug.Log( "CACHE IsReady " + IsReady );

                                                                                                                                                   Landmarks = landmarks;
                                                                                                                                                   IsReady = true;
                                                                                                                                               }
                                                                                                                                               else
                                                                                                                                               {
                                                                                                                                                   LoadDefault();
                                                                                                                                               }
            } );
        }

        /// <summary>
        /// First step. A successful web load also refreshes the cache file, because LoadJsonFromWeb
        /// writes it after parsing.
        /// </summary>
        private void LoadLatest()
        {
            Debug.Log( "DATASERVICE LoadLatest" );

            LoadJson<Landmarks>( LandmarksConfig, landmarks => { Debug.Log( "DATASERVICE LoadLatest landmark" );
                                                                 // Null means the download failed, returned no text
                                                                 // or did not parse. In each of those cases the cache
                                                                 // file was not rewritten, so LoadCached reads
                                                                 // whatever an earlier successful run stored.
                                                                 if ( landmarks != null )
                                                                 {
                                                                     Debug.Log( "LATEST IsReady " + IsReady );

                                                                     Landmarks = landmarks;
                                                                     IsReady = true;
                                                                 }
                                                                 else
                                                                 {
                                                                     LoadCached();
                                                                 }
            } );
        }

        /// <summary>
        /// Dispatches on LoadMethod and returns at once. The started coroutine calls onLoad exactly
        /// once on every path that does not throw.
        /// </summary>
        private void LoadJson<T>( DataConfig dataConfig, Action<T> onLoad ) 
        {
            switch (dataConfig.LoadMethod)
            {
                case DataLocation.Resources:
                    StartCoroutine( LoadJsonFromDefault<T>( dataConfig.Path, onLoad ) );
                    break;
                case DataLocation.Web:
                    StartCoroutine( LoadJsonFromWeb<T>( WebPath, onLoad ) );
                    break;
                case DataLocation.Cache:
                    StartCoroutine( LoadJsonFromCache<T>( dataConfig.Path, onLoad ) );
                    break;
                // Reached only by a value outside the three declared members, such as an integer
                // cast to DataLocation.
                default:
                    throw new NotImplementedException( "TODO: load from " + dataConfig.LoadMethod + "." );
            }
        }

        /// <summary>
        /// Polls the WWW request once per frame until it completes, then reports through onLoad.
        /// The caller gets default(T), which is null for a class type, on a transport error, an
        /// empty body or a parse exception, and gets the parsed object otherwise.
        /// </summary>
        private static IEnumerator LoadJsonFromWeb<T>( string path, Action<T> onLoad ) 
        {
            var request = new WWW( path );
            while (!request.isDone)
            {
                yield return null;
            }

            // An empty body with no error text is also treated as a failure, so the parser is
            // never handed an empty string.
            if (!string.IsNullOrEmpty( request.error ) || string.IsNullOrEmpty(request.text))
            {
                Debug.LogError( "Unable to load requested json from web! \n" + request.error );
                onLoad( default( T ) );
                yield break;
            }

            // Parsing happens before the cache write below, so text that JsonUtility rejects is
            // never stored. On an exception the caller gets null and falls back to the cache.
            T parsed;
            try
            {
                parsed = JsonUtility.FromJson<T>( request.text );
            }
            catch (Exception e)
            {
                Debug.LogError( "Unable to parse requested json from web! \n" + e.Message );
                onLoad( default( T ) );
                yield break;
            }

            //store in cache
            File.WriteAllText( Application.persistentDataPath + "/locations_cache.json", request.text );

            // The cache write above is outside the try, so an I/O exception there ends the
            // coroutine before this log line and before onLoad runs.
            Debug.Log( "DATASERVICE Loaded json from web url: " + path + " " + request.text );
            onLoad( parsed );
        }

        /// <summary>
        /// Reads the fixed cache path in pat, the file LoadJsonFromWeb writes; the path argument is
        /// not consulted. The method has only yield break, so it runs to completion inside
        /// StartCoroutine and onLoad fires before LoadJson returns.
        /// </summary>
        private static IEnumerator LoadJsonFromCache<T>(string path, Action<T> onLoad ) 
        {
            string pat = Application.persistentDataPath + "/locations_cache.json";

            if (File.Exists( pat ))
            {
                var jsn = File.ReadAllText( pat );

                // An empty file is reported as a failure rather than passed to the parser.
                if (string.IsNullOrEmpty( jsn ))
                {
                    Debug.LogError( "Unable to load requested json from cache! \n" );
                    onLoad( default( T ) );
                    yield break;
                }

                Debug.Log( "DATASERVICE Loaded json from PerPath: " + pat + " " + jsn );

                T deserializedData;
                try
                {
                    deserializedData = JsonUtility.FromJson<T>( jsn );
                }
                catch (Exception e)
                {
                    Debug.LogError( "Unable to parse requested json from cache! \n" + e.Message );
                    onLoad( default( T ) );
                    yield break;
                }

                // Reached only after a successful parse; every other path reports default(T)
                // instead.
                onLoad.Invoke( deserializedData );
            }
            else
            {
                Debug.LogError( "Unable to load requested json from non-existent cache! \n" );
                onLoad( default( T ) );
            }
        }

        /// <summary>
        /// Parses the embedded locations_default string; the path argument is not read. Like the
        /// cache loader it never waits a frame, so the result arrives synchronously.
        /// </summary>
        private static IEnumerator LoadJsonFromDefault<T>( string path, Action<T> onLoad )
        {
            Debug.Log( "DATASERVICE Loaded json from locations_default string: \n" + locations_default );

            if ( string.IsNullOrEmpty( locations_default ) )
            {
                Debug.LogError( "Unable to load requested json from locations_default string! \n" );
                onLoad( default(T) );
                yield break;
            }

            Debug.Log( "DATASERVICE Loaded json from PerPath: " );

            // This parse has no try, unlike the web and cache loaders, so an exception here leaves
            // the coroutine instead of reaching onLoad as null.
            onLoad( JsonUtility.FromJson<T>( locations_default ) );
        }
    }
}
