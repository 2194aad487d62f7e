/*
 * Wraps one WebClient to download a URL to a local file asynchronously, or removes a cached entry
 * through ResourceDiskCache. startDownload marks the request as a get, resets the byte counters
 * and starts DownloadFileAsync. WebClient then calls back into the progress and completion
 * handlers, which update the counters and raise the Progress, Error, Cancelled or Complete events.
 * Complete is raised only after the CRC32 check passes. The inProgress flag rejects a second
 * operation while one is running. deleteFile runs synchronously instead.
 */
using System;
using System.Net;
using UnityEngine;
using System.IO;

namespace ZallaNo{

    public class ResourceRequest
	{
        public enum ResourceOperationType
        {
            ResourceOperationTypeUnknown = 0,
            ResourceOperationTypeGet = 1,
            ResourceOperationTypeRemove = 2
        }

        /// <summary>
        /// Stays at the default Unknown (0) until deleteFile or downloadFile sets it, so both
        /// getIsGetOperation and getIsRemoveOperation return false before any operation.
        /// </summary>
        protected ResourceOperationType operationType;
        
        protected string[] types;
		protected string url;
		protected string identification;
		protected string file;
		protected WebClient client;
		/// <summary>
		/// For downloads this is cleared only in handleCompleteDownload, so starting again before
		/// completion returns false.
		/// </summary>
		protected bool inProgress;
		protected long bytesLoaded;
		protected long bytesTotal;
		protected string errorName;
		protected bool isCancelled;
		protected bool alertEventProgress;
		/// <summary>
		/// A null value skips verification; otherwise it is read as base 10, falling back to base
		/// 16 when that parse yields 0.
		/// </summary>
		protected string checksumCRC32;
		protected bool caching;
		protected bool isRemoved;

		public const string EVENT_TYPE_ERROR = "ERROR";
		public const string EVENT_TYPE_CANCELLED = "CANCELLED";
		public const string EVENT_TYPE_PROGRESS = "PROGRESS";
		public const string EVENT_TYPE_COMPLETE = "COMPLETE";
		
		public delegate void EventHandler(object sender, RequestArgs args);
		public event EventHandler EventError;
		public event EventHandler EventCancelled;
		public event EventHandler EventProgress;
		public event EventHandler EventComplete;
		
		/// <summary>
		/// The cancelled and error arguments seed the state flags. Handlers are attached once here,
		/// so the single client serves every later start.
		/// </summary>
		public ResourceRequest(String id, String url, String file, String[] types, bool cache, string checksum, bool progress, bool cancelled, string error)
		{
			this.identification = id;
			this.url = url;
			this.file = file;
			this.types = types;
			this.caching = cache;
			this.checksumCRC32 = checksum;
			this.alertEventProgress = progress;
			this.isCancelled = cancelled;
			this.errorName = error;
			client = new WebClient();
			client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(handleCompleteDownload);
			client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(handleProgressDownload);
        }

        private void setOperationType(ResourceOperationType type)
        {
            operationType = type;
        }
        private ResourceOperationType getOperationType()
        {
            return operationType;
        }

		/// <summary>
		/// Returns true on the first of id, URL or file that is equal and non-null in both
		/// requests. Two null ids do not match. For example, null ids with the same URL match
		/// through the URL test.
		/// </summary>
		public bool resourceMatchesIDOrURLOrFile(ResourceRequest req)
		{
			if (req != null)
			{
				string id = req.getID();
				if (( id == this.getID()) && ( id != null))
				{
					return true;
				}
				string url = req.getURL();
				if (( url == this.getURL()) && ( url != null))
				{
					return true;
				}
				string file = req.getFile();
				if (( file == this.getFile()) && ( file != null))
				{
					return true;
				}
			}
			return false;
		}

		public String getID()
		{
			return identification;
		}
		
		public String getURL()
		{
			return url;
		}

		public String getFile()
		{
			return file;
		}

		public long getBytesTotal()
		{
			return bytesTotal;
		}

		public long getBytesLoaded()
		{
			return bytesLoaded;
		}

		public string getError()
		{
			return errorName;
		}

		public bool getCancelled()
		{
			return isCancelled;
		}

		public bool getIsRemoveOperation()
		{
            return (operationType == ResourceOperationType.ResourceOperationTypeRemove);
        }

        public bool getIsGetOperation()
        {
            return (operationType == ResourceOperationType.ResourceOperationTypeGet);
        }

        public bool getRemoved()
        {
            return isRemoved;
        }

		public bool shouldAlertProgress()
		{
			return alertEventProgress;
		}

		//for delete operation only
		public bool deleteFile()
		{
			if (inProgress) 
			{
				return false;
			}
			// The whole removal happens within this call, so the flag mostly serves to reject a
			// delete while a download is running.
			inProgress = true;
			isCancelled = false;
            setOperationType(ResourceOperationType.ResourceOperationTypeRemove);
            bool res = ResourceDiskCache.getSharedInstance().deleteCacheEntry(identification, url, file);
            if (res)
            {
                errorName = null;
                bytesLoaded = 0;
                bytesTotal = 0;
            }
            else 
            {
                // Only the non-null parts are included. For example, id "a" with a null URL and a
                // null file gives "did not delete: id: a  file:".
                errorName = "did not delete: " + ((identification != null) ? "id: " + identification + " " : "") + ((url != null) ? "url:" + url + " " : "") + " file:" + ((file != null) ? "file: " + file + " " : "" );
            }
            inProgress = false;
            // Reflects only the most recent delete attempt.
            isRemoved = res;
            return res;
		}

		//for download operation only
		public bool startDownload()
		{
			return downloadFile();
		}	

		public bool cancelDownload()
		{
			if (inProgress) 
			{
				// The cancellation finishes later through handleCompleteDownload with Cancelled
				// set, which raises EventCancelled. isCancelled is true immediately.
				client.CancelAsync();
				isCancelled = true;
				return true;
			}
			return false;
		}
		
		private bool downloadFile()
		{
			// Returns false without raising any event when the URL or target file is missing or an
			// operation is already running.
			if ((file == null) || (url == null) || (inProgress))
			{
				return false;
			}
            setOperationType(ResourceOperationType.ResourceOperationTypeGet);
			isCancelled = false;
			inProgress = true;
			// Cleared so that counters from an earlier run do not show before the first progress
			// callback.
			bytesLoaded = 0;
			bytesTotal = 0;
			
			Uri uri = new Uri(url);
			client.DownloadFileAsync(uri, file);
			return true;
		}
		
		private void handleProgressDownload(object sender, DownloadProgressChangedEventArgs args) 
		{
			bytesLoaded = args.BytesReceived;
			bytesTotal = args.TotalBytesToReceive;
            RequestArgs reqargs = new RequestArgs();
            reqargs.eventName = ResourceRequest.EVENT_TYPE_PROGRESS;
            // Raised only when a listener is attached; this handler is called on
            // every progress change.
            if (EventProgress != null) EventProgress(this, reqargs);
		}

        public class RequestArgs : EventArgs
        {
            public string eventName;

            public RequestArgs()
            {
            }
        }

        private void handleCompleteDownload(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            // Cleared before any event is raised, so a listener can start a new download or a
            // delete from inside its handler.
            inProgress = false;
            RequestArgs reqargs = new RequestArgs();
            bool error = (args.Error != null);
            bool cancelled = args.Cancelled;
            // An error takes precedence over cancellation. Complete applies only when neither is
            // set.
            bool complete = ((error == false) && (cancelled == false));

            if (error)
            {
                Exception ex = args.Error;
                UnityEngine.Debug.Log("ERROR: + " + ex.Message + " + " + ex.ToString() + " + " + ex.StackTrace);
                errorName = "ERROR_REQUEST_FAIL";
                reqargs.eventName = ResourceRequest.EVENT_TYPE_ERROR;
                if (EventError != null) EventError(this, reqargs);
            }
            else if (cancelled == true)
            {
                reqargs.eventName = ResourceRequest.EVENT_TYPE_CANCELLED;
                if (EventCancelled != null) EventCancelled(this, reqargs);
            }
            else if (complete == true)
            {
                // Set before the checksum test, so a checksum mismatch raises EventError with
                // eventName COMPLETE and errorName ERROR_INVALID_CHECKSUM.
                reqargs.eventName = ResourceRequest.EVENT_TYPE_COMPLETE;
                bool ok = checkCheckSum();
                if (ok)
                {
                    errorName = null;
                    if (EventComplete != null) EventComplete(this, reqargs);
                }
                else
                {
                    errorName = "ERROR_INVALID_CHECKSUM";
                    if (EventError != null) EventError(this, reqargs);
                }
            }
        }

        /// <summary>
        /// Returns true when there is no checksum or no file to check. An empty downloaded file
        /// fails. Otherwise the file's CRC32 is compared with the parsed expected value.
        /// </summary>
        private bool checkCheckSum()
        {
            if ((checksumCRC32 != null) && (file != null))
            {
                Byte[] blob = File.ReadAllBytes(file);
                if (blob.Length > 0)
                {
                    uint crc = ResourceManager.CRC32(blob);
                    uint parsedCrc = ResourceManager.uintFromString(checksumCRC32, 10);
                    if (parsedCrc == 0)
                    {
                        // When the base-10 parse yields 0, the same string is parsed again in base
                        // 16.
                        parsedCrc = ResourceManager.uintFromString(checksumCRC32, 16);
                    }
                    if (crc == parsedCrc)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return true;
        }
    }
}
