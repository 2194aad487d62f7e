/*
 * A Unity feature component that logs optional startup data, runs a timed resource round trip and
 * places each downloaded image in the scene as a sprite. Loading subscribes
 * handleEventResourceChange to the shared ResourceManager and starts a coroutine that sends a get
 * request after one second and a list request about five seconds later. Replies arrive through
 * receiveFeatureMessage, which hands them to ResourceManager.handleEventMessage; parsed events
 * come back as EventUpdate calls and are dispatched by their EVENT_TYPE name. Outgoing requests
 * and analytics from AnalyticsManager and ResourceManager reach the base class through
 * currentInstance, so a FeatureVR must be present in the scene before either sends anything.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using LitJson;

using ZallaNo;

namespace FeatureVR
{
	public class FeatureVR : AbstractRenneZoFeature
	{

		public FeatureVR () {

		}
		//used when end users add their assets via ResourceManager.sendResourceGetRequest, etc.
		public static FeatureVR currentInstance()
		{
			// Unity's FindObjectOfType returns an active loaded instance, or null when the scene
			// has none; callers in AnalyticsManager and ResourceManager call straight on the
			// result.
			return (FeatureVR)FindObjectOfType(typeof(FeatureVR));
		}
		public void Start ()
		{
			// Unity calls Start once before the component's first frame, so the start analytics
			// event goes out once per component, routed back to sendAnalyticsEvent through
			// currentInstance.
			AnalyticsManager.sendFeatureStartEvent();
		}

        public override void HandleFeatureStartup (string json)
        {
            // A null startup json skips parsing; a non-null one is parsed with LitJson only to log
            // it, and malformed text throws here before HandleFeatureLoaded runs.
            if (json != null)
            {
                JsonData data = LitJson.JsonMapper.ToObject(json);
                Debug.Log("startup json found " + data.ToString());
            }
            // Loading, and with it the resource test, follows startup whether or not json was
            // given.
            HandleFeatureLoaded();
        }

        public override void HandleFeatureLoaded ()
        {
            base.HandleFeatureLoaded();
            // Runs after the base class has handled loading; each call adds one more EventUpdate
            // subscription, so loading twice delivers every resource event to this component
            // twice.
            testResources();
        }

		public override void receiveFeatureMessage (string message)
		{
			base.receiveFeatureMessage(message);

            // handleEventMessage returns false for null text, reply names it does not know,
            // unparsable JSON and exceptions thrown while raising EventUpdate, so each of these
            // ends up in the unhandled log below.
            bool handledFeatureEventResources = ResourceManager.getInstance().handleEventMessage(message);
            
            if(handledFeatureEventResources == false)
            {
                Debug.Log("UNHANDLED RESPONSE: " + message);
            }
		}
		//override the base class function
		public override void sendFeatureMessage(string message)
		{
            // Every request ResourceManager builds passes through here, so each outgoing JSON
            // message is logged before the base class sends it.
            Debug.Log("Feature: sendFeatureMessage(" + message + ")");
			base.sendFeatureMessage(message);
		}

		//override the base class function
		public override void sendAnalyticsEvent(string eventName, string jsonPackage)
		{
			//delegate to the base class's implementation of this function
			base.sendAnalyticsEvent(eventName, jsonPackage);	
		}

		//use me (don't override) to close this feature
		public void closeFeature()
		{
            Debug.Log("Feature: closeFeature()");
			// Closing is left to CyteraLoader.Instance; this method does not send the stop
			// analytics event itself.
			CyteraLoader.Instance.CloseFeature();
		}

		private void testAnalytics () {
			StartCoroutine (testAnalyticsDelayed ());
		}

       
        private IEnumerator testAnalyticsDelayed()
        {
            yield return new WaitForSeconds(1.0f);
            // AnalyticsManager serializes this dictionary to {"key":"value"} and sends it as the
            // analytics event TEST_CUSTOM_EVENT.
            Dictionary<string, object> timelineDataBlob = new Dictionary<string, object>();
            timelineDataBlob.Add("key", "value");
            AnalyticsManager.sendCustomEvent("TEST_CUSTOM_EVENT", timelineDataBlob);
        }


        /* testing resource requests */
        private void testResources()
        {
            //add a  listener to the resource manager for EventHandler messages from the app (DWIM)
            ResourceManager.getInstance().EventUpdate += new ResourceManager.EventHandler(this.handleEventResourceChange);

            // The coroutine is started after the subscription above, so replies to its requests
            // already have a listener.
            StartCoroutine(testResourcesDelayed());
        }


        /// <summary>
        /// Returns the get test's enumerator without running it, so StartCoroutine drives
        /// testResourcesDelayedGet directly.
        /// </summary>
        IEnumerator testResourcesDelayed()
        {
            //start the get request from the APP (DWIM)
            return testResourcesDelayedGet();
        }

        IEnumerator testResourcesDelayedDelete()
        {
            yield return new WaitForSeconds(1.0f);

            string[] idList = null;

            //load the kitty image
            string[] urlList = {
					"http://images.example/uploads/2015/05/sample-kitty.jpg",
				};

            string[] fileList = new string[0];


            // With idList null and fileList empty, the longest list is urlList with one entry, so
            // the remove request carries a single asset holding only url.
            string requestID = ResourceManager.getInstance().sendResourceRemoveRequest(idList, urlList, fileList);

            Debug.Log("WAITING FOR REQUEST ID: " + requestID);
        }

        IEnumerator testResourcesDelayedGet()
        {
            yield return new WaitForSeconds(1.0f);

            Debug.Log("TEST DOWNLOAD XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");

            //load the kitty image
            string[] urlList = {
					"http://images.example/uploads/2015/05/sample-kitty.jpg",
					"http://www.mrwallpaper.com/wallpapers/cute-kitty-1680x1050.jpg", 
					"https://lh4.ggpht.com/M1XTibfCgpi5pgjSDb7kXDh21N8fpn-8evzQVAX-qGFhSyArDmSuCAv1pjVp4jbAt_g=h900",
					"http://blog.example/uploads/sample-kitten-1500.jpg",
					"http://cdn.example/assets/default/sample-kitty-large.jpg",
				};

            string[] typeList = { "image/jpg, image/png", "image/jpg", null, null, "application/json"};

            string[] crcList = { "53b72fbd", "0x8bff3a0a", "6ff33906", "1a43c96a", "0x23488473" };
            string[] fileList = null;
            bool[] progressList = null;
            // Per index, null or missing entries leave keys out: the third and fourth assets get
            // no mimetype, no asset gets file or notifyProgress because those lists are null, and
            // all five get CRC32CheckSum. If no id has been issued yet, the group id is unity_0
            // and the assets take unity_1 to unity_5.
            string requestID = ResourceManager.getInstance().sendResourceGetRequest(urlList, fileList, typeList, crcList, progressList);

            Debug.Log("WAITING FOR REQUEST ID: " + requestID);


            if (requestID != null)
            {
                yield return new WaitForSeconds(5.25f);

                // After the 5.25 second wait, the list request goes out under the fixed id
                // get_asset_list_id, which replaces the group id held in requestID.
                requestID = "get_asset_list_id";
                //DWIM
                string listRequestID = ResourceManager.getInstance().sendResourceListRequest(requestID);
            }

        }

        IEnumerator testResourcesDelayedGetBad()
        {
            yield return new WaitForSeconds(1.0f);

            //try a JSON 
            string message = "{ \"eventName\":\"RESOURCE_REQUEST\", \"contents\": { \"assetList\": [{ \"url\":\"http://images.example/uploads/2015/05/sample-kitty.jpg\" }] } }";

            // These JSON strings go straight to sendFeatureMessage without ResourceManager, so the
            // asset carries no per-asset id and the request counter does not advance.
            currentInstance().sendFeatureMessage(message);

            yield return new WaitForSeconds(3.0f);


            message = "{ \"eventName\":\"RESOURCE_LIST\" }";

            currentInstance().sendFeatureMessage(message);
        }


        public void handleEventResourceChange(System.Object sender,  ResourceManager.ResourceArgs args)
        {
            // args.eventName is one of the ResourceManager EVENT_TYPE constants set by
            // handleEventMessage; a RESOURCE_AVAILABLE reply arrives here as EVENT_TYPE_COMPLETE,
            // and any other name falls through with no action.
            switch (args.eventName)
            {
                case ResourceManager.EVENT_TYPE_ERROR:
                    handleEventResourceErrored(args);
                    break;
                case ResourceManager.EVENT_TYPE_CANCELLED:
                    handleEventResourceCancelled(args);
                    break;
                case ResourceManager.EVENT_TYPE_PROGRESS:
                    handleEventResourceProgress(args);
                    break;
                case ResourceManager.EVENT_TYPE_COMPLETE:
                    handleEventResourceAvailable(args);
                    break;
                case ResourceManager.EVENT_TYPE_REMOVED:
                    handleEventResourceRemoved(args);
                    break;
            }
        }

        public void handleEventResourceProgress(ResourceManager.ResourceArgs args)
        {
        }

        public void handleEventResourceCancelled(ResourceManager.ResourceArgs args)
        {
            Debug.Log("CANCELLED: " + args.id);
        }
              
        public void handleEventResourceErrored(ResourceManager.ResourceArgs args)
        {
            Debug.Log("ERRORED: " + args.id);
        }

        public void handleEventResourceRemoved(ResourceManager.ResourceArgs args)
        {
            Debug.Log("REMOVED: " + args.id);

            // resources built by ResourceManager.getArgsFromJson is never null: a reply without
            // assetList gives an empty list and nothing is logged.
            for (int i = 0; i < args.resources.Count; i++)
            {
                Debug.Log("item[" + i + "] = " + args.resources[i]);
            }
        }

        public void handleEventResourceAvailable(ResourceManager.ResourceArgs args)
        {
            Debug.Log("FOUND REQUEST WITH ID: " + args.id);

            int size = args.resources.Count;

            for (int i = 0; i < size; i++)
            {
                ResourceManager.ResourceItem item = args.resources[i];
                string file = item.file;
                string id = item.id;
                bool success = item.success;

                bool isCancelled = item.cancelled;
                string error = item.error;

                // Flags are checked in the order success, cancelled, error, so an item marked both
                // successful and cancelled is displayed, and an item with none of the three is
                // skipped silently.
                if (success)
                {
                    Debug.Log("SUCCESS:   " + id);

                    // The loop index becomes the sprite offset, so successful items keep their
                    // list position and failed items leave gaps in the stack.
                    displayImage(file, i);
                }
                else if (isCancelled)
                {
                    Debug.Log("CANCELLED: " + id);

                }
                else if (error != null)
                {
                    Debug.Log("ERRORED:    " + id);
                }


            }
        }

        public void displayImage(string filePath, int i)
        {
            //http://stackoverflow.com/questions/28237786/how-to-create-new-gameobject-with-image-attached
            try
            {
                // A missing or null path skips the item without logging, since File.Exists returns
                // false for both.
                if (System.IO.File.Exists(filePath))
                {
                    byte[] pngBytes = System.IO.File.ReadAllBytes(filePath);

                    // The 1x1 texture is a placeholder that LoadImage resizes to the decoded PNG
                    // or JPG dimensions.
                    Texture2D tex = new Texture2D(1, 1);
                    tex.LoadImage(pngBytes);

                    GameObject poster = new GameObject();
                    SpriteRenderer renderer = poster.AddComponent<SpriteRenderer>();
                    Sprite newSprite = new Sprite();

                    // The rect covers the whole texture and pivot (0,0) is the bottom-left corner;
                    // at Unity's default 100 pixels per unit, a 1500-pixel-wide image spans 15
                    // units.
                    newSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));

                    renderer.sprite = newSprite;

                    // Each sprite is shifted 0.01 units per index along x and y, so item 3 lands
                    // at (0.03, 0.03, 0) and images overlap in a slight diagonal stack.
                    float x = i * 0.01f;
                    float y = i * 0.01f;
                    float z = 0;

                    poster.transform.Translate(new Vector3(x, y, z));
                }
            }
            catch(System.Exception ex)
            {
                // Read, decode and sprite errors are logged here, and the caller's loop goes on to
                // the remaining items.
                Debug.Log("EXCEPTION: " + ex);
            }
        }


	}

}
