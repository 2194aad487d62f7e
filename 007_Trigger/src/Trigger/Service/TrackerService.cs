/*
 * Wraps the Vuforia object tracker as a service: it reports initialization errors, starts or stops
 * tracking to match DoTrack, and loads image-target data sets from TextAsset pairs. Each XML/DAT
 * pair is written to the temporary cache folder and loaded from that absolute path. One data set
 * is kept in _dataSet for the unnamed load, activate and deactivate methods.
 * LoadAllPredefinedDataSet fills _dataSets by name, and activating a set by name also makes it the
 * current _dataSet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vuforia;

namespace Trigger.Service
{
	public class TrackerService : Service<TrackerService>
	{
		/// <summary>
		/// Unlike the two events below, it has no empty default handler, so it is null-checked
		/// before being raised.
		/// </summary>
		public static event Action<string> ErrorOccured;

		public static event Action<VuforiaUnity.InitError, string> VuforiaFailedToInitialize = (i, m) => {};

		public static event Action<bool> TrackerEnabled = (e) => {};

		public bool DoTrack = false;

		/// <summary>
		/// Keyed by the asset name with extensions stripped. A failed load leaves its key mapped to
		/// null.
		/// </summary>
		private Dictionary<string, DataSet> _dataSets = new Dictionary<string, DataSet>();

		private DataSet _dataSet;

		private ObjectTracker _tracker;
		/// <summary>
		/// The lookup is retried on each access while it returns null, so the tracker is picked up
		/// once Vuforia has created it.
		/// </summary>
		private ObjectTracker Tracker
		{
			get
			{
				if (_tracker == null)
				{
					_tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
				}
				return _tracker;
			}
			set { _tracker = value; }
		}

		public List<UnityEngine.TextAsset> DataSetXml;
		public List<UnityEngine.TextAsset> DataSetDat;

		protected override void InitService()
		{
			VuforiaRuntime.Instance.RegisterVuforiaInitErrorCallback(OnVuforiaInitializationError);
		}

		private void OnVuforiaInitializationError(VuforiaUnity.InitError initError)
		{
			string errorMessage = String.Empty;

			// Codes not listed leave the message empty but are still logged and raised.
			switch (initError)
			{
				case VuforiaUnity.InitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED:
					errorMessage = "Failed to initialize Vuforia because this device " +
					               "is not docked with required external hardware.";
					break;

				case VuforiaUnity.InitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH:
					errorMessage = "Vuforia App key is not valid for this product. Please get a valid " +
					               "key, by logging into your account at developer.vuforia.com and " +
					               "choosing the right product type during project creation";
					break;

				case VuforiaUnity.InitError.INIT_LICENSE_ERROR_CANCELED_KEY:
					errorMessage = "This App license key has been cancelled and may no longer be used. " +
					               "Please get a new license key.";
					break;

				case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT:
					errorMessage = "Unable to contact server. Please try again later.";
					break;

				case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT:
					errorMessage = "No network available. Please make sure you are connected to the internet.";
					break;

				case VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY:
					errorMessage = "Invalid Key used. Please make sure you are using a valid Vuforia App Key";
					break;

				case VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY:
					errorMessage = "Vuforia App key is missing. Please get a valid key, " +
					               "by logging into your account at developer.vuforia.com and creating a new project";
					break;

				case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
					errorMessage = "Failed to initialize Vuforia because this device is not supported.";
					break;

				case VuforiaUnity.InitError.INIT_ERROR:
					errorMessage = "Failed to initialize Vuforia.";
					break;

				case VuforiaUnity.InitError.INIT_SUCCESS:
					errorMessage = string.Empty;
					break;
			}

			// This logs and raises the event for every code it receives except INIT_SUCCESS,
			// which returns here.
			if (initError == VuforiaUnity.InitError.INIT_SUCCESS) return;
			UnityEngine.Debug.LogError("Vuforia initialization failed: " + errorMessage);
			VuforiaFailedToInitialize.Invoke(initError, errorMessage);
		}

		protected void Update()
		{
			// Runs every frame to bring the tracker in line with DoTrack. Calling StopTracking
			// while DoTrack is true is undone on the next frame, and the same holds for
			// StartTracking.
			if (Tracker == null) return;

			if (!Tracker.IsActive)
			{
				if (DoTrack)
				{
					StartTracking();
				}
			}
			else
			{
				if (!DoTrack)
				{
					StopTracking();
				}
			}
		}

		public void StartTracking()
		{
			if (Tracker == null) return;

			if (!Tracker.IsActive)
			{
				if (Tracker.Start())
				{
					UnityEngine.Debug.Log("TrackerService tracking started");
					TrackerEnabled.Invoke(true);
				}
				else
				{
					// With no subscribers, a failed start shows only as the tracker staying
					// inactive.
					if (ErrorOccured != null)
					{
						ErrorOccured.Invoke("ImageTracker.Start failed");
					}
				}
			}
		}

		public void StopTracking()
		{
			if (Tracker == null) return;

			if (Tracker.IsActive)
			{
				Tracker.Stop();
				UnityEngine.Debug.Log("TrackerService tracking stopped");
				TrackerEnabled.Invoke(false);
			}
		}

		public void ResetExtendedTracking()
		{
			if (Tracker == null) return;
			
			if (!Tracker.ResetExtendedTracking())
			{
				UnityEngine.Debug.Log("ImageTracker.ResetExtendedTracking failed");
			}
		}

		public void LoadPredefinedDataSet(string dataSetName = "")
		{

			if (Tracker == null)
			{
				UnityEngine.Debug.LogError("TrackerService.LoadPredefinedDataSet: object tracker not found");
				return;
			}

			// Loads at most once. After ActivatePredefinedDataSetByName sets _dataSet, this also
			// refuses.
			if (_dataSet != null)
			{
				UnityEngine.Debug.LogError("TrackerService.LoadPredefinedDataSet: data set already exists");
				return;
			}

			// A null or empty name selects the built-in default name.
			dataSetName = !String.IsNullOrEmpty(dataSetName) ? dataSetName : "fenlalor_rennezo_db";

			UnityEngine.Debug.Log("data set: " + dataSetName);

			var dataSetPath = Path.Combine(UnityEngine.Application.temporaryCachePath, dataSetName);

			// Only the first asset of each list is used, so both lists need at least one entry.
			// The files are rewritten on every call.
			File.WriteAllBytes(dataSetPath + ".xml", DataSetXml[0].bytes);
			File.WriteAllBytes(dataSetPath + ".dat", DataSetDat[0].bytes);

			if (DataSet.Exists(dataSetPath + ".xml", VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
			{
				_dataSet = Tracker.CreateDataSet();

				if (_dataSet.Load(dataSetPath + ".xml", VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
				{
					StateManager sm = TrackerManager.Instance.GetStateManager();

					foreach (TrackableBehaviour tb in sm.GetTrackableBehaviours())
					{
						// Scene trackables from this set get their object renamed to the trackable
						// name, which GetTrackableBehaviour matches on.
						if (_dataSet.Contains(tb.Trackable))
						{
							tb.gameObject.name = tb.TrackableName;
							UnityEngine.Debug.Log("trackable behaviour: " + tb.TrackableName);
						}
					}
				}
				else
				{
					UnityEngine.Debug.LogError("DataSet.Load failed");
					if (!Tracker.DestroyDataSet(_dataSet, true))
					{
						UnityEngine.Debug.LogError("ImageTracker.DestroyDataSet failed");
					}
					// Cleared so a later call can try again instead of stopping at the
					// already-exists check.
					_dataSet = null;
				}
			}
			else
			{
				UnityEngine.Debug.LogError("DataSet.Exists failed");
			}
		}

		public void LoadAllPredefinedDataSet()
		{

			if (Tracker == null)
			{
				UnityEngine.Debug.LogError("TrackerService.LoadPredefinedDataSet: object tracker not found");
				return;
			}

			// Each entry is handled on its own: a missing file or failed load logs and moves on to
			// the next.
			for(int i = 0; i < DataSetXml.Count; ++i) {

				// Strips up to two extensions, e.g. "city.db.xml" becomes "city.db" and then
				// "city".
				var dataSetName = DataSetXml[i].name.Substring(0, DataSetXml[i].name.LastIndexOf('.'));

				if(dataSetName.Contains('.')) {
					dataSetName = dataSetName.Substring(0, dataSetName.LastIndexOf('.'));
				}

				UnityEngine.Debug.Log("data set: " + dataSetName);

				UnityEngine.Debug.Log("dataset string = " + DataSetXml[i].ToString());

				var dataSetPath = Path.Combine(UnityEngine.Application.temporaryCachePath, dataSetName);

				File.WriteAllBytes(dataSetPath + ".xml", DataSetXml[i].bytes);
				// The .dat asset is matched to the .xml by index, so both lists must share order
				// and DataSetDat must be at least as long.
				File.WriteAllBytes(dataSetPath + ".dat", DataSetDat[i].bytes);

				if (DataSet.Exists(dataSetPath + ".xml", VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
				{
					_dataSets[dataSetName] = Tracker.CreateDataSet();

					if (_dataSets[dataSetName].Load(dataSetPath + ".xml", VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
					{
						StateManager sm = TrackerManager.Instance.GetStateManager();

						foreach (TrackableBehaviour tb in sm.GetTrackableBehaviours())
						{
							if (_dataSets[dataSetName].Contains(tb.Trackable))
							{
								tb.gameObject.name = tb.TrackableName;
								// Unlike the single-set load, matching trackables are left
								// disabled here.
								tb.enabled = false;
								UnityEngine.Debug.Log("trackable behaviour: " + tb.TrackableName);
							}
						}
					}
					else
					{
						UnityEngine.Debug.LogError("DataSet.Load failed");
						if (!Tracker.DestroyDataSet(_dataSets[dataSetName], true))
						{
							UnityEngine.Debug.LogError("ImageTracker.DestroyDataSet failed");
						}
						_dataSets[dataSetName] = null;
					}
				}
				else
				{
					UnityEngine.Debug.LogError("DataSet.Exists failed");
				}
			}
		}

		public void ActivatePredefinedDataSet()
		{
			if (Tracker == null) return;

			if (_dataSet != null && !Tracker.GetActiveDataSets().Contains(_dataSet))
			{
				Tracker.ActivateDataSet(_dataSet);
			}
		}

		public void ActivatePredefinedDataSetByName(string dataSetName)
		{
			if (Tracker == null) return;

			// Indexing throws KeyNotFoundException for names never loaded. Null entries from
			// failed loads are skipped.
			if (_dataSets[dataSetName] != null && !Tracker.GetActiveDataSets().Contains(_dataSets[dataSetName]))
			{
				Tracker.ActivateDataSet(_dataSets[dataSetName]);
				// This becomes the set that ActivatePredefinedDataSet and
				// DeactivatePredefinedDataSet act on.
				_dataSet = _dataSets[dataSetName];
			}
		}

		public void DeactivatePredefinedDataSet()
		{
			if (Tracker == null) return;

			UnityEngine.Debug.Log("deactivate predefined targets");
			if (_dataSet != null && Tracker.GetActiveDataSets().Contains(_dataSet))
			{
				Tracker.DeactivateDataSet(_dataSet);
			}
		}

		public void DeactivatePredefinedDataSetByName(string dataSetName)
		{
			if (Tracker == null) return;

			if (_dataSets[dataSetName] != null && Tracker.GetActiveDataSets().Contains(_dataSets[dataSetName]))
			{
				Tracker.DeactivateDataSet(_dataSets[dataSetName]);
			}
		}

		public void DeactivateAllPredefinedDataSet()
		{
			if (Tracker == null) return;

			foreach (var dataSetKey in _dataSets.Keys)
				Tracker.DeactivateDataSet(_dataSets[dataSetKey]);
		}

		public TrackableBehaviour GetTrackableBehaviour(string trackableName)
		{
			StateManager sm = TrackerManager.Instance.GetStateManager();
			
			foreach (TrackableBehaviour tb in sm.GetTrackableBehaviours())
			{
				// Returns the first exact, case-sensitive match, or null below when none matches.
				if (tb.TrackableName.Equals(trackableName))
				{
					return tb;
				}
			}

			return null;
		}

		public List<TrackableBehaviour> GetTrackableBehaviours()
		{
			StateManager sm = TrackerManager.Instance.GetStateManager();
			
			// Returns a new list on each call.
			return sm.GetTrackableBehaviours().ToList();
		}
	}
}
