/*
 * Turns JSON resource commands into download, cancel and remove work on groups of requests, and
 * reports the results back as JSON. handleResourceEvent parses each incoming message and
 * dispatches it on its event name; the list, request, remove and cancel handlers build
 * ResourceGroup objects from the message contents. Every group that is followed has all six of its
 * events wired to handleGroupEvent, which writes cache entries and turns each event into an
 * outgoing message. Outgoing messages, errors included, are only queued on loaderQueue for a
 * reader to take. Groups sit in the progress list while running and move to the done list when
 * ALL_COMPLETE arrives; the list command reports from the done list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace ZallaNo {

    public class ResourceManager {

		/// <summary>
		/// The first four event names are the incoming commands that handleResourceEvent dispatches
		/// on; the next five are the event names this class sends back out.
		/// </summary>
		public const string JSON_EVENT_NAME_RESOURCE_LIST = "RESOURCE_LIST";
		public const string JSON_EVENT_NAME_RESOURCE_GET = "RESOURCE_REQUEST";
		public const string JSON_EVENT_NAME_RESOURCE_REMOVE = "RESOURCE_REMOVE";
		public const string JSON_EVENT_NAME_RESOURCE_CANCEL = "RESOURCE_CANCEL";
		public const string JSON_EVENT_NAME_RESOURCE_PROGRESS = "RESOURCE_PROGRESS";
		public const string JSON_EVENT_NAME_RESOURCE_AVAILABLE = "RESOURCE_AVAILABLE";
		public const string JSON_EVENT_NAME_RESOURCE_ERRORED = "RESOURCE_ERROR";
		public const string JSON_EVENT_NAME_RESOURCE_REMOVED = "RESOURCE_REMOVED";
		public const string JSON_EVENT_NAME_RESOURCE_CANCELLED = "RESOURCE_CANCELLED";
		/// <summary>
		/// Keys shared by incoming commands and outgoing messages; every message is an object with
		/// eventName plus a contents object.
		/// </summary>
		public const string JSON_KEY_EVENT_NAME = "eventName";
		public const string JSON_KEY_ID = "id";
		public const string JSON_KEY_ERROR = "error";
		public const string JSON_KEY_CANCELLED = "cancelled";
		public const string JSON_KEY_SUCCESS = "success";
		public const string JSON_KEY_REMOVED = "removed";
		public const string JSON_KEY_BYTES_LOADED = "bytesLoaded";
		public const string JSON_KEY_BYTES_TOTAL = "bytesTotal";
		public const string JSON_KEY_CONTENTS = "contents";
		public const string JSON_KEY_ASSET_LIST = "assetList";
		public const string JSON_KEY_URL = "url";
		public const string JSON_KEY_TYPE = "mimetype";
		public const string JSON_KEY_FILE = "file";
		public const string JSON_KEY_NOTIFY_PROGRESS = "notifyProgress";
		public const string JSON_KEY_ALLOW_CACHE = "allowCache";
		public const string JSON_KEY_CRC_CHECKSUM = "CRC32CheckSum";
		public const string JSON_VALUE_TYPE_IMAGE_PNG = "image/png";
		public const string JSON_VALUE_TYPE_IMAGE_JPEG = "image/jpeg";
		public const string JSON_VALUE_TYPE_IMAGE_JPG = "image/jpg";
		public const string JSON_VALUE_TYPE_UNITY3D = "unity3d";
		public const string JSON_VALUE_TYPE_JSON = "application/json";
		public const string JSON_VALUE_TYPE_JAVASCRIPT = "application/javascript";
		/// <summary>
		/// Used as the allowCache value when an incoming asset does not set it.
		/// </summary>
		public const bool defaultAllowChacheItem = false;
		/// <summary>
		/// These codes are sent as the eventName of an error message, not under the error key; see
		/// sendErrorEventWithGroupAndResource.
		/// </summary>
		public const string ERROR_RESOURCES_EMPTY = "ERROR_RESOURCES_EMPTY";
		public const string ERROR_REQUEST_INVALID = "ERROR_REQUEST_INVALID";
		public const string ERROR_INVALID_CHECKSUM = "ERROR_INVALID_CHECKSUM";
		public const string ERROR_INVALID_TYPE = "ERROR_INVALID_TYPE";
		public const string ERROR_REQUEST_FAIL = "ERROR_REQUEST_FAIL";
		public const string ERROR_CANCEL_FAIL = "ERROR_CANCEL_FAIL";
		public const string ERROR_REMOVE_FAIL = "ERROR_REMOVE_FAIL";
		public const string ERROR_UNKNOWN = "ERROR_UNKNOWN";
        private static ResourceManager _instance;
        /// <summary>
        /// Built on first access; each later access returns that same object.
        /// </summary>
        public static ResourceManager Instance {
            get {
                if(_instance == null) {
                    _instance = new ResourceManager();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Groups whose download has started and has not yet reported ALL_COMPLETE; findGroupByID
        /// searches only this list, so cancel and remove can only find running groups.
        /// </summary>
        private List<ResourceGroup> resourceGroupProgressList = new List<ResourceGroup>();
        /// <summary>
        /// Groups that reported ALL_COMPLETE; the list command reports every request held here.
        /// </summary>
        private List<ResourceGroup> resourceGroupDoneList = new List<ResourceGroup>();
        /// <summary>
        /// Every outgoing JSON message is enqueued here in the order it was produced; this class
        /// never dequeues, so a reader must drain it.
        /// </summary>
        public Queue<string> loaderQueue = new Queue<string>();

        public ResourceManager() {
            resourceGroupProgressList.Clear();
            resourceGroupDoneList.Clear();
        }

        /// <summary>
        /// Returns true once the message parses, even for an unknown event name, and false if
        /// parsing or any handler throws, since the try also covers the handler call. A message
        /// without contents passes null to the handler.
        /// </summary>
        public bool handleResourceEvent(string message) {
            try {
                JsonData messageJson = JsonMapper.ToObject(message);
                if(messageJson != null) {
                    string eventName = CyteraLoader.getJsonAsString(messageJson, JSON_KEY_EVENT_NAME, null);
                    JsonData eventContents = CyteraLoader.getJsonAsJsonData(messageJson, JSON_KEY_CONTENTS, null);
                    switch(eventName) {
                        case JSON_EVENT_NAME_RESOURCE_LIST: handleEventList(eventContents); break;
                        case JSON_EVENT_NAME_RESOURCE_GET: handleEventGet(eventContents); break;
                        case JSON_EVENT_NAME_RESOURCE_REMOVE: handleEventRemove(eventContents); break;
                        case JSON_EVENT_NAME_RESOURCE_CANCEL: handleEventCancel(eventContents); break;
                        default: handleEventUnknown(eventContents); break;
                    }
                    return true;
                }
            } catch(Exception e) {
                Debug.Log("resources JSON found invalid: " + e);
            }
            return false;
        }

        /// <summary>
        /// The only way messages leave this class, so replies, progress and errors all come out in
        /// the order they were produced.
        /// </summary>
        private void relayMessageToFeature(string message) {
            loaderQueue.Enqueue(message);
        }

        /// <summary>
        /// Call once per group: each subscription routes into handleGroupEvent, so subscribing the
        /// same group twice would queue every outgoing message twice.
        /// </summary>
        private void addResourceGroupToLifecycle(ResourceGroup resourceGroup) {
            resourceGroup.EventDownloadError += this.handleGroupEvent;
            resourceGroup.EventDownloadCancelled += this.handleGroupEvent;
            resourceGroup.EventDownloadProgress += this.handleGroupEvent;
            resourceGroup.EventDownloadComplete += this.handleGroupEvent;
            resourceGroup.EventDownloadAllComplete += this.handleGroupEvent;
            resourceGroup.EventDeleteAllComplete += this.handleGroupEvent;
        }

        /// <summary>
        /// Returns null only when contents is null; otherwise it returns a group whose ID may be
        /// null and whose request list may be empty, because assets that fail
        /// resourceItemFromJsonData are skipped rather than failing the group.
        /// </summary>
        private ResourceGroup resourceGroupFromJsonData(JsonData contents) {
            if(contents == null) {
                return null;
            }
            ResourceGroup resultGroup = new ResourceGroup(CyteraLoader.getJsonAsString(contents, JSON_KEY_ID, null));
            JsonData requestList = CyteraLoader.getJsonAsJsonData(contents, JSON_KEY_ASSET_LIST, null);
            if(requestList != null) {
                int count = requestList.Count;
                for(int index = 0; index < count; ++index) {
                    JsonData asset = requestList[index];
                    ResourceRequest currentRequest = resourceItemFromJsonData(asset);
                    if(currentRequest != null) {
                        resultGroup.addRequest(currentRequest);
                    }
                }
            }
            return resultGroup;
        }

        /// <summary>
        /// Splits a comma-separated mimetype value and trims each part, so "image/png, image/jpeg"
        /// gives ["image/png", "image/jpeg"]. A null input gives null, and an empty string gives
        /// one empty entry.
        /// </summary>
        public static string[] typeListFromTypeString(string type) {
            if(type == null) {
                return null;
            }
            string[] parts = type.Split(',');
            int count = parts.Length;
            for(int index = 0; index < count; ++index) {
                parts[index] = parts[index].Trim();
            }
            return parts;
        }

        /// <summary>
        /// An asset needs at least one of id, url or file, or it is dropped. notifyProgress
        /// defaults to true, allowCache defaults to defaultAllowChacheItem, and cancelled defaults
        /// to false.
        /// </summary>
        private ResourceRequest resourceItemFromJsonData(JsonData asset) {
            if(asset == null) {
                return null;
            }
            string id = CyteraLoader.getJsonAsString(asset, JSON_KEY_ID, null);
            string url = CyteraLoader.getJsonAsString(asset, JSON_KEY_URL, null);
            string file = CyteraLoader.getJsonAsString(asset, JSON_KEY_FILE, null);
            string[] mimetype = typeListFromTypeString(CyteraLoader.getJsonAsString(asset, JSON_KEY_TYPE, null));
            string CRC32CheckSum = CyteraLoader.getJsonAsString(asset, JSON_KEY_CRC_CHECKSUM, null);
            string error = CyteraLoader.getJsonAsString(asset, JSON_KEY_ERROR, null);
            bool needsProgress = CyteraLoader.getJsonAsBool(asset, JSON_KEY_NOTIFY_PROGRESS, true);
            bool allowCache = CyteraLoader.getJsonAsBool(asset, JSON_KEY_ALLOW_CACHE, defaultAllowChacheItem);
            bool cancelled = CyteraLoader.getJsonAsBool(asset, JSON_KEY_CANCELLED, false);
            if(id == null && url == null && file == null) {
                return null;
            }
            // A given file name is resolved through the disk cache; without one, the cache
            // supplies a fresh absolute path, so every request that is built ends up with a file
            // path.
            if(file != null) {
                file = ResourceDiskCache.getSharedInstance().cacheFileOrAppendedFile(file);
            }else {
                file = ResourceDiskCache.getSharedInstance().getNewAbsoluteFilePath();
            }
            return new ResourceRequest(id, url, file, mimetype, allowCache, CRC32CheckSum, needsProgress, cancelled, error);
        }

        private void handleEventUnknown(JsonData contents) {
            return;
        }

        /// <summary>
        /// Only the ID of the incoming group is used: its parsed requests are cleared and replaced
        /// with every request from the done groups. For example, done groups holding 2 and 3
        /// requests give one RESOURCE_AVAILABLE message that lists 5. Null contents give a group
        /// with a null ID.
        /// </summary>
        private void handleEventList(JsonData contents) {
            ResourceGroup requestGroup = resourceGroupFromJsonData(contents);
            if(requestGroup == null) {
                requestGroup = new ResourceGroup(null);
            }
            requestGroup.removeAllRequests();
            foreach(ResourceGroup group in resourceGroupDoneList) {
                int count = group.requestCount();
                for(int index = 0; index < count; ++index) {
                    ResourceRequest request = group.getRequest(index);
                    Debug.Log("REQUEST: " + request.getID() + " = " + request.getURL());
                    requestGroup.addRequest(request);
                }
            }
            Debug.Log("FOUND LIST: " + requestGroup.requestCount());
            wrapGroupEventAllComplete(requestGroup);
        }
        
        /// <summary>
        /// A group is added to the progress list before startDownload so that cancel and remove
        /// commands can find it by ID while it runs. Null contents and an empty asset list are
        /// reported as different error codes.
        /// </summary>
        private void handleEventGet(JsonData contents) {
            ResourceGroup requestGroup = resourceGroupFromJsonData(contents);
            if(requestGroup == null) {
                sendErrorEventWithGroup(null, ERROR_REQUEST_INVALID);
                return;
            }
            if(requestGroup.requestCount() == 0) {
                sendErrorEventWithGroup(null, ERROR_RESOURCES_EMPTY);
                return;
            }
            addResourceGroupToLifecycle(requestGroup);
            resourceGroupProgressList.Add(requestGroup);
            requestGroup.startDownload();
        }

        /// <summary>
        /// findGroupByID only sees running groups, so removing a finished group builds a new group
        /// from the command and subscribes it so that DELETE_COMPLETE still reaches
        /// handleGroupEvent.
        /// </summary>
        private void handleEventRemove(JsonData contents) {
            string groupID = CyteraLoader.getJsonAsString(contents, JSON_KEY_ID, null);
            if(groupID == null) {
                sendErrorEventWithGroup(null, ERROR_REMOVE_FAIL);
                return;
            }
            ResourceGroup lookupGroup = findGroupByID(groupID);
            if(lookupGroup == null) {
                lookupGroup = resourceGroupFromJsonData(contents);
                addResourceGroupToLifecycle(lookupGroup);
            }
            if(lookupGroup.requestCount() == 0) {
                sendErrorEventWithGroup(null, ERROR_RESOURCES_EMPTY);
                return;
            }
            // A group found in the progress list is already followed; one built from the request
            // is followed above.
            lookupGroup.startDelete();
        }

        /// <summary>
        /// The ID must match a running group or the whole command fails. Listed assets are matched
        /// by ID, URL or file against the running group's requests, and only the first match for
        /// each is cancelled. For example, 3 listed assets with 2 matches cancel 2 requests, queue
        /// one error event and return true. The result is not used by handleResourceEvent.
        /// </summary>
        private bool handleEventCancel(JsonData contents) {
            ResourceGroup requestGroup = resourceGroupFromJsonData(contents);
            if(requestGroup == null) {
                sendErrorEventWithGroup(null, ERROR_CANCEL_FAIL);
                return false;
            }
            string groupID = requestGroup.getID();
            ResourceGroup lookupGroup = findGroupByID(groupID);
            if(lookupGroup == null) {
                sendErrorEventWithGroup(requestGroup, ERROR_CANCEL_FAIL);
                return false;
            }
            //if no request is passed, we find the group and cancel all operations.
            int cancelValue = 0;
            if(requestGroup.requestCount() == 0) {
                // A whole-group cancel only acts on a group that is in progress and not yet done;
                // otherwise cancelValue stays 0 and false is returned, with no error event queued.
                if(lookupGroup.inProgress() == true && lookupGroup.isOperationDone() == false) {
                    cancelValue = lookupGroup.cancelDownload();
                }
            }else {
                int requestCount = requestGroup.requestCount();
                int lookupCount = lookupGroup.requestCount();
                for(int requestIndex = 0; requestIndex < requestCount; ++requestIndex) {
                    ResourceRequest queueRequest = requestGroup.getRequest(requestIndex);
                    bool foundJob = false;
                    for(int lookupIndex = 0; lookupIndex < lookupCount; ++lookupIndex) {
                        ResourceRequest lookupRequest = lookupGroup.getRequest(lookupIndex);
                        if(lookupRequest.resourceMatchesIDOrURLOrFile(queueRequest) == true) {
                            lookupRequest.cancelDownload();
                            foundJob = true;
                            ++cancelValue;
                            break;
                        }
                    }
                    if(foundJob == false) {
                        sendErrorEventWithGroupAndResource(requestGroup, queueRequest, ERROR_CANCEL_FAIL);
                    }
                }
            }
            return cancelValue > 0;
        }

        private JsonData jsonDataFromGroup(ResourceGroup group) {

            return null;
        }

        /// <summary>
        /// The error code arrives as eventName and goes out as the message's event name, with
        /// ERROR_UNKNOWN used when it is null.
        /// </summary>
        private void sendErrorEventWithGroupAndResource(ResourceGroup group, ResourceRequest request, string eventName) {
            if(eventName == null) {
                eventName = ERROR_UNKNOWN;
            }
            JsonData wrapper = new JsonData() {
                [JSON_KEY_EVENT_NAME] = eventName
            };
            // With jsonDataFromGroup returning null, the fallback object is what gets sent, so the
            // contents carry error ERROR_UNKNOWN.
            JsonData errorMessage = jsonDataFromGroup(group);
            if(errorMessage == null) {
                errorMessage = new JsonData();
                errorMessage[JSON_KEY_ERROR] = ERROR_UNKNOWN;
            }
            // With no request, assetList is still written, as a null value, so the key is always
            // present in an error message.
            if(request != null) {
                JsonData requestList = new JsonData();
                requestList.Add(jsonDataFromRequest(request));
                errorMessage[JSON_KEY_ASSET_LIST] = requestList;
            }else{
                errorMessage[JSON_KEY_ASSET_LIST] = null;
            }
            wrapper[JSON_KEY_CONTENTS] = errorMessage;
            relayMessageToFeature(wrapper.ToJson());
        }

        private void sendErrorEventWithGroup(ResourceGroup group, string eventName) {
            sendErrorEventWithGroupAndResource(group, null, eventName);
        }

        /// <summary>
        /// Compares IDs with string equality, so a null ID matches a running group whose ID is also
        /// null. The first match in start order wins.
        /// </summary>
        private ResourceGroup findGroupByID(string groupID) {
            int count = resourceGroupProgressList.Count;
            for(int index = 0; index < count; ++index) {
                ResourceGroup group = resourceGroupProgressList[index];
                if(group.getID() == groupID) {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// Events arrive with a string name from the group. DOWNLOAD_COMPLETE updates the cache
        /// entry before the completion is reported. ALL_COMPLETE sends the summary before moving
        /// the group from the progress list to the done list. DELETE_COMPLETE deletes the cache
        /// entries before RESOURCE_REMOVED is sent. Names not listed are ignored.
        /// </summary>
        private void handleGroupEvent(object sender, ResourceGroup.RequestArgs args) {
            ResourceGroup group = (ResourceGroup)sender;
            ResourceRequest request = args.request;
            switch(args.eventName) {
                case "DOWNLOAD_ERROR": wrapGroupEventError(group, request); break;
                case "DOWNLOAD_CANCELLED": wrapGroupEventCancelled(group, request); break;
                case "DOWNLOAD_PROGRESS": wrapGroupEventProgress(group, request); break;
                case "DOWNLOAD_COMPLETE": updateCacheEntry(request); wrapGroupEventComplete(group, request); break;
                case "ALL_COMPLETE": wrapGroupEventAllComplete(group); resourceGroupProgressList.Remove(group); resourceGroupDoneList.Add(group); break;
                case "DELETE_COMPLETE": deleteCacheEntries(group); wrapGroupEventDeleteComplete(group); break;
            }
        }

        private void wrapGroupEventDeleteComplete(ResourceGroup group) {
            wrapGroupEventStatus(JSON_EVENT_NAME_RESOURCE_REMOVED, group);
        }

        private void updateCacheEntry(ResourceRequest request) {
            ResourceDiskCache.getSharedInstance().updateCacheEntry(request.getID(), request.getURL(), request.getFile());
        }

        /// <summary>
        /// Counts only requests that report being removed and whose cache entry deletion succeeds;
        /// a null group counts 0.
        /// </summary>
        private int deleteCacheEntries(ResourceGroup group) {
            if(group == null) {
                return 0;
            }
            int count = group.requestCount();
            int value = 0;
            for(int index = 0; index < count; ++index) {
                ResourceRequest request = group.getRequest(index);
                if(request.getRemoved() == true && ResourceDiskCache.getSharedInstance().deleteCacheEntry(request.getID(), request.getFile(), request.getURL()) == true) {
                    ++value;
                }
            }
            return value;
        }

        /// <summary>
        /// success is true only when the request is neither cancelled nor errored, so a cancelled
        /// request with no error sends cancelled true and success false. Byte counts are sent as
        /// strings, and removed appears only for remove operations.
        /// </summary>
        private JsonData jsonDataFromRequest(ResourceRequest request) {
            JsonData result = new JsonData();
            bool isSuccess = request.getCancelled() == false && request.getError() == null ? true : false;
			bool isCancelled = request.getCancelled();
            result[JSON_KEY_ID] = request.getID();
            result[JSON_KEY_URL] = request.getURL();
            result[JSON_KEY_FILE] = request.getFile();
            result[JSON_KEY_ERROR] = request.getError();
            result[JSON_KEY_CANCELLED] = isCancelled;
            result[JSON_KEY_SUCCESS] = isSuccess;
            result[JSON_KEY_BYTES_LOADED] = "" + request.getBytesLoaded();
            result[JSON_KEY_BYTES_TOTAL] = "" + request.getBytesTotal();
            bool isRemoveOperation = request.getIsRemoveOperation();
            if(isRemoveOperation == true) {
                result[JSON_KEY_REMOVED] = request.getRemoved();
            }
            return result;
        }

        /// <summary>
        /// An empty or null asset list goes out as a null assetList rather than an empty array;
        /// group byte totals are sent as strings, like the request totals.
        /// </summary>
        private JsonData jsonDataFromEventData(string eventName, ResourceGroup group, JsonData assetList) {
            JsonData messageData = new JsonData();
            messageData[JSON_KEY_ID] = group.getID();
            messageData[JSON_KEY_BYTES_LOADED] = "" + group.getBytesLoaded();
            messageData[JSON_KEY_BYTES_TOTAL] = "" + group.getBytesTotal();
            messageData[JSON_KEY_ASSET_LIST] = assetList != null && assetList.Count > 0 ? assetList : null;
            JsonData wrapperMessage = new JsonData() {
                [JSON_KEY_EVENT_NAME] = eventName,
                [JSON_KEY_CONTENTS] = messageData
            };
            return wrapperMessage;
        }

        private JsonData jsonDataFromSingleRequest(string eventName, ResourceGroup group, ResourceRequest request) {
            JsonData requestData = jsonDataFromRequest(request);
            JsonData requestList = new JsonData();
            requestList.Add(requestData);
            return jsonDataFromEventData(eventName, group, requestList);
        }

        private void wrapGroupEventCancelled(ResourceGroup group, ResourceRequest request) {
            relayMessageToFeature(jsonDataFromSingleRequest(JSON_EVENT_NAME_RESOURCE_CANCELLED, group, request).ToJson());
        }

        private void wrapGroupEventError(ResourceGroup group, ResourceRequest request) {
            relayMessageToFeature(jsonDataFromSingleRequest(JSON_EVENT_NAME_RESOURCE_ERRORED, group, request).ToJson());
        }

        /// <summary>
        /// Requests that report no need for progress alerts produce no message here at all.
        /// </summary>
        private void wrapGroupEventProgress(ResourceGroup group, ResourceRequest request) {
            if(request.shouldAlertProgress()) {
                relayMessageToFeature(jsonDataFromSingleRequest(JSON_EVENT_NAME_RESOURCE_PROGRESS, group, request).ToJson());
            }
        }

        /// <summary>
        /// Completion of a single request goes through the progress path, so it is only reported
        /// when that request alerts progress; the per-request outcome also appears in the
        /// RESOURCE_AVAILABLE summary.
        /// </summary>
        private void wrapGroupEventComplete(ResourceGroup group, ResourceRequest request) {
            this.wrapGroupEventProgress(group, request);
        }

        /// <summary>
        /// Lists every request of the group with its current state; RESOURCE_REMOVED uses this, so
        /// the removed flags appear for remove operations.
        /// </summary>
        private void wrapGroupEventStatus(string eventName, ResourceGroup group) {
            JsonData requestList = new JsonData();
            for(int count = group.requestCount(), index = 0; index < count; ++index) {
                ResourceRequest request = group.getRequest(index);
                JsonData requestData = jsonDataFromRequest(request);
                requestList.Add(requestData);
            }
            relayMessageToFeature(jsonDataFromEventData(eventName, group, requestList).ToJson());
        }

        /// <summary>
        /// Adding and then clearing an item leaves requestList set as an empty JSON array before
        /// any request is added to it.
        /// </summary>
        private void wrapGroupEventAllComplete(ResourceGroup group) {
            JsonData requestList = new JsonData();
            requestList.Add("");
            requestList.Clear();
            int count = group.requestCount();
            bool successValue = false;
            bool cancelValue = false;
            bool errorValue = false;
            for(int index = 0; index < count; ++index) {
                ResourceRequest request = group.getRequest(index);
                bool isSuccess = request.getCancelled() == false && request.getError() == null ? true : false;
                bool isError = request.getError() != null;
                bool isCancelled = request.getCancelled();
                JsonData requestData = jsonDataFromRequest(request);
                requestList.Add(requestData);
                if(isCancelled == true) {
                    cancelValue = true;
                }
                if(isError == true) {
                    errorValue = true;
                }
                if(isSuccess == true) {
                    successValue = true;
                }
            }
            // Unlike jsonDataFromEventData, this contents object carries only the group ID and the
            // asset list, with no group byte totals.
            JsonData messageData = new JsonData();
            messageData[JSON_KEY_ID] = group.getID();
            messageData[JSON_KEY_ASSET_LIST] = requestList != null && requestList.Count > 0 ? requestList : null;
            JsonData wrapperMessage = new JsonData() {
                [JSON_KEY_EVENT_NAME] = JSON_EVENT_NAME_RESOURCE_AVAILABLE,
            };
            wrapperMessage[JSON_KEY_CONTENTS] = messageData;
            relayMessageToFeature(wrapperMessage.ToJson());
        }

        /// <summary>
        /// Convert.ToInt32 with a base parses the text as a 32-bit two's-complement value, so
        /// "ffffffff" in base 16 gives -1, which the cast turns into 4294967295. Text that does not
        /// parse, a value out of range or an unsupported base throws, which is caught and gives 0,
        /// the same result as "0".
        /// </summary>
        public static uint uintFromString(string uintString, int baseS) {
            try {
                return (uint)Convert.ToInt32(uintString, baseS);
            }catch(Exception) {
            }
            return 0x0;
        }

        /// <summary>
        /// A null string converts to 0, and text that does not parse throws and also gives 0, so 0
        /// cannot tell failure apart from a real zero.
        /// </summary>
        public static long longFromString(string longString) {
            try {
                return Convert.ToInt64(longString);
            }catch(Exception) {
            }
            return 0L;
        }

        public const uint CRC32Polynomial = 3988292384U;

        /// <summary>
        /// Builds the usual 256-entry table for a right-shifting CRC-32. Each byte value is shifted
        /// eight times, and the polynomial is XORed in whenever the low bit is set. Entry 0 stays 0
        /// because no bit is ever set.
        /// </summary>
        private static uint[] CRC32Table() {
            uint polynomial = CRC32Polynomial;
            uint c;
            uint[] table = new uint[256];
            for(int u = 0; u < 256; ++u) {
                c = (uint)u;
                for(int v = 0; v < 8; ++v) {
                    if((c & 1) != 0U) {
                        c = (c >> 1) ^ polynomial;
                    }else {
                        c >>= 1;
                    }
                }
                table[u] = c;
            }
            return table;
        }

        /// <summary>
        /// Starts from all ones and folds in one byte per step: the low byte of crc XOR the data
        /// byte picks a table entry, which is XORed with crc shifted right by 8. The table is
        /// rebuilt on every call.
        /// </summary>
        private static uint CRC32File(byte[] file, int offset, int count) {
            uint crc = uint.MaxValue;
            uint[] lookupTable = CRC32Table();
            for(int index = offset; index < count; ++index) {
                crc = lookupTable[((int)crc ^ file[index]) & 0xff] ^ (crc >> 8);
            }
            return crc;
        }

        /// <summary>
        /// The final XOR with all ones completes the checksum; an empty array leaves crc at all
        /// ones, which this XOR turns into 0.
        /// </summary>
        public static uint CRC32(byte[] file) {
            int count = file.Length;
            return CRC32File(file, 0, count) ^ uint.MaxValue;
        }

    }
}
