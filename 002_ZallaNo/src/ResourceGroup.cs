/*
 * Runs a batch of ResourceRequests as one download or delete operation and reports on the batch.
 * Each added request has its events routed to handleResourceEvent. That handler refreshes the
 * summed byte counts, re-raises the event at group level and raises ALL_COMPLETE once the expected
 * count reaches zero. startDownload counts only the requests that actually started. startDelete
 * runs every request's file deletion on a background task and raises a single delete-complete
 * event. A new operation cannot start while requestExpectCount is above zero.
 */
using System;
using System.Collections.Generic;

namespace ZallaNo
{
    public class ResourceGroup
    {
        /// <summary>
        /// Group-level event data. request is the request that triggered the event, or null for an
        /// ALL_COMPLETE event. totalAffectedCount is set only for delete completion.
        /// </summary>
        public class RequestArgs : EventArgs
        {
            public string eventName;
            public int totalAffectedCount;
            public ResourceRequest request;
        }

        public delegate void EventHandler(object sender, RequestArgs args);
        public event EventHandler EventDownloadError;
        public event EventHandler EventDownloadCancelled;
        public event EventHandler EventDownloadProgress;
        public event EventHandler EventDownloadComplete;
        public event EventHandler EventDownloadAllComplete;
        public event EventHandler EventDeleteAllComplete;

        public const string REQUEST_PREFIX = "unity_group_";
        /// <summary>
        /// A static counter shared by every group, so generated ids are unique within the process.
        /// </summary>
        private static int requestID;
        public const string EVENT_TYPE_DOWNLOAD_ERROR = "DOWNLOAD_ERROR";
        public const string EVENT_TYPE_DOWNLOAD_CANCELLED = "DOWNLOAD_CANCELLED";
        public const string EVENT_TYPE_DOWNLOAD_PROGRESS = "DOWNLOAD_PROGRESS";
        public const string EVENT_TYPE_DOWNLOAD_COMPLETE = "DOWNLOAD_COMPLETE";
        public const string EVENT_TYPE_DOWNLOAD_ALL_COMPLETE = "ALL_COMPLETE";
        public const string EVENT_TYPE_DELETE_ALL_COMPLETE = "DELETE_COMPLETE";

        protected ResourceRequest.ResourceOperationType operationType;
        private List<ResourceRequest> requests = new List<ResourceRequest> ();
        protected string identification;
        /// <summary>
        /// The number of requests still expected to report. inProgress is true while it is above
        /// zero.
        /// </summary>
        private int requestExpectCount;
        /// <summary>
        /// The number of successful file deletions in the last delete operation.
        /// </summary>
        private int deleteResultCount;

        protected long bytesLoaded;
        protected long bytesTotal;
        protected bool isDone;

        private static string nextRequestID()
        {
            // The counter increments after it is read, so the first generated id is
            // "unity_group_0" and the next is "unity_group_1".
            return ResourceGroup.REQUEST_PREFIX + requestID++;
        }

        public ResourceGroup(string id)
        {
            identification = id;
            // A null id gets a generated id in its place.
            if (identification == null)
            {
                identification = ResourceGroup.nextRequestID();
            }
        }

        private void setOperationType(ResourceRequest.ResourceOperationType type)
        {
            operationType = type;
        }

        private ResourceRequest.ResourceOperationType getOperationType()
        {
            return operationType;
        }

        /// <summary>
        /// The same test as getIsRemoveOperation.
        /// </summary>
        public Boolean getIsRemoveCall()
        {
            return this.operationType == ResourceRequest.ResourceOperationType.ResourceOperationTypeRemove;
        }

        public Boolean getIsGetCall()
        {
            return this.operationType == ResourceRequest.ResourceOperationType.ResourceOperationTypeGet;
        }

        public ResourceRequest getRequest(int i)
        {
            // An index past the end returns null instead of throwing.
            if (this.requests.Count > i)
            {
                return this.requests[i];
            }
            else
            {
                return null;
            }
        }

        public int requestCount()
        {
            return this.requests.Count;
        }

        public string getID()
        {
            return identification;
        }

        public long getBytesTotal()
        {
            return bytesTotal;
        }

        public long getBytesLoaded()
        {
            return bytesLoaded;
        }

        public bool inProgress()
        {
            return requestExpectCount > 0;
        }

        public bool isOperationDone()
        {
            return isDone;
        }

        public Boolean getIsRemoveOperation()
        {
            return this.operationType == ResourceRequest.ResourceOperationType.ResourceOperationTypeRemove;
        }

        public Boolean getIsGetOperation()
        {
            return this.operationType == ResourceRequest.ResourceOperationType.ResourceOperationTypeGet;
        }

        /// <summary>
        /// Unsubscribes the group from every request and clears the list, without cancelling
        /// anything. It returns how many requests were removed.
        /// </summary>
        public int removeAllRequests()
        {
            int count = requests.Count;
            foreach (ResourceRequest request in requests)
            {
                request.EventCancelled -= handleResourceEvent;
                request.EventError -= handleResourceEvent;
                request.EventProgress -= handleResourceEvent;
                request.EventComplete -= handleResourceEvent;
            }
            requests.Clear();

            return count;
        }

        /// <summary>
        /// Always returns true. Adding the same request twice subscribes twice, so its events reach
        /// the group twice.
        /// </summary>
        public Boolean addRequest(ResourceRequest request)
        {
            this.requests.Add(request);
            request.EventCancelled += handleResourceEvent;
            request.EventError += handleResourceEvent;
            request.EventProgress += handleResourceEvent;
            request.EventComplete += handleResourceEvent;
            return true;
        }

        public int startDownload()
        {
            // Returns -1 without touching any request while an operation is still in progress.
            if (inProgress())
            {
                return -1;
            }
            this.requestExpectCount = 0;
            this.isDone = false;
            setOperationType(ResourceRequest.ResourceOperationType.ResourceOperationTypeGet);
            int i = 0;
            int max = this.requests.Count;
            ResourceRequest request;
            for (; i < max; i++)
            {
                request = this.requests[i];
                // Only requests that report a successful start are counted. For example, with
                // three requests where two start, the group then waits for two final events.
                if (request.startDownload())
                {
                    this.requestExpectCount++;
                }
            }
            return this.requestExpectCount;
        }

        /// <summary>
        /// Returns the number of requests that accepted the cancel. Their cancel events then reach
        /// handleResourceEvent and lower the expected count.
        /// </summary>
        public int cancelDownload()
        {
            int counted = 0;
            int j = 0;
            int max = this.requests.Count;
            ResourceRequest request;
            for (; j < max; j++)
            {
                request = this.requests[j];
                if (request.cancelDownload())
                {
                    counted++;
                }
            }
            return counted;
        }

        /// <summary>
        /// Recomputes the group totals as the sum of every request's loaded and total bytes.
        /// </summary>
        private void updateFromRequests()
        {
            long loaded = 0;
            long total = 0;

            for (int i = 0; i < requests.Count; ++i)
            {
                ResourceRequest request = requests[i];
                loaded += request.getBytesLoaded();
                total += request.getBytesTotal();
            }
            bytesLoaded = loaded;
            bytesTotal = total;
        }

        void doDelete(int num)
        {
            int passCount = 0;
            int j = 0, max = this.requests.Count;
            ResourceRequest request;
            for (; j < max; j++)
            {
                request = this.requests[j];
                // Counts the requests whose deleteFile reports success, and that count becomes
                // totalAffectedCount in the completion event.
                if (request.deleteFile())
                {
                    passCount++;
                }
                this.requestExpectCount--;
            }
            this.deleteResultCount = passCount;
            this.requestExpectCount = 0;
        }

        /// <summary>
        /// Runs as the continuation of the delete task, so EventDeleteAllComplete can be raised off
        /// the thread that called startDelete.
        /// </summary>
        private void completeDelete(IAsyncResult result)
        {
            this.isDone = true;
            RequestArgs args = new RequestArgs();
            args.eventName = EVENT_TYPE_DELETE_ALL_COMPLETE;
            args.totalAffectedCount = this.deleteResultCount;
            EventHandler handler = EventDeleteAllComplete;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Returns false while an operation is in progress. Otherwise it returns at once and
        /// reports completion later through EventDeleteAllComplete.
        /// </summary>
        public Boolean startDelete()
        {
            if (inProgress())
            {
                return false;
            }
            this.requestExpectCount = this.requests.Count;
            this.deleteResultCount = 0;
            this.isDone = false;
            setOperationType(ResourceRequest.ResourceOperationType.ResourceOperationTypeRemove);
            // Deletion runs on a thread-pool task, and completeDelete follows once it finishes.
            System.Threading.Tasks.Task.Run(() => doDelete(0)).ContinueWith(done => completeDelete(done));
            return true;
        }

        private void handleResourceEvent(object sender, ResourceRequest.RequestArgs args)
        {
            // The sender must be a ResourceRequest, which holds for events from requests added
            // through addRequest.
            ResourceRequest request = (ResourceRequest)sender;
            RequestArgs groupArgs = new RequestArgs();
            groupArgs.request = request;

            // The totals are refreshed before any event is raised, so handlers read current byte
            // counts.
            updateFromRequests();

            switch (args.eventName)
            {
                // Error, cancel and complete each end one expected request, while progress leaves
                // the count unchanged.
                case ResourceRequest.EVENT_TYPE_ERROR:
                this.requestExpectCount--;
                groupArgs.eventName = EVENT_TYPE_DOWNLOAD_ERROR;
                if (EventDownloadError != null) EventDownloadError(this, groupArgs);
                break;
                case ResourceRequest.EVENT_TYPE_CANCELLED:
                this.requestExpectCount--;
                groupArgs.eventName = EVENT_TYPE_DOWNLOAD_CANCELLED;
                if (EventDownloadCancelled != null) EventDownloadCancelled(this, groupArgs);
                break;
                case ResourceRequest.EVENT_TYPE_PROGRESS:
                groupArgs.eventName = EVENT_TYPE_DOWNLOAD_PROGRESS;
                if (EventDownloadProgress != null) EventDownloadProgress(this, groupArgs);
                break;
                case ResourceRequest.EVENT_TYPE_COMPLETE:
                this.requestExpectCount--;
                groupArgs.eventName = EVENT_TYPE_DOWNLOAD_COMPLETE;
                if (EventDownloadComplete != null) EventDownloadComplete(this, groupArgs);
                break;
            }

            // For example, with two started requests, one complete brings the count to 1 and one
            // error brings it to 0. At that point the group is marked done and ALL_COMPLETE is
            // raised with a null request.
            if (this.requestExpectCount == 0)
            {
                this.isDone = true;
                groupArgs.eventName = EVENT_TYPE_DOWNLOAD_ALL_COMPLETE;
                groupArgs.request = null;
                if (EventDownloadAllComplete != null) EventDownloadAllComplete(this, groupArgs);
            }
        }
    }
}
