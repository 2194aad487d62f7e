/*
 * Converts latitude and longitude into scene positions relative to an Origin coordinate. Origin
 * comes from a debug override in PlayerPrefs, the device location service or a fixed default.
 * LoadDeviceLocation picks the source, and Update keeps Origin following the device. ToWorldPoint
 * projects Origin and the target to Web Mercator and scales their difference by this object's
 * transform. Gps holds one coordinate pair with rounding, distance and parsing helpers.
 */
using UnityEngine;

namespace Trigger.Service
{
	public class GpsService : Service<GpsService> {

		private static readonly Gps DefaultGps = new Gps(37.7576948, -122.4726194);

		private const string DebugGpsKey = "DebugGps";

		/// <summary>
		/// Decimal places kept when ReduceGpsAccuracy is on: 37.7576948 rounds to 37.758.
		/// </summary>
		private const int GpsAccuracy = 3;

		private static readonly Color SystemGizmoColor = new Color(1f, 0f, 0f, 1f);
		private static readonly Vector3 SystemGizmoSize = new Vector3 (40, 40, 40);

		private static readonly Color LocationGizmoColor = new Color(1f, 0f, 0f, 1f);
		private static readonly Vector3 LocationGizmoSize = new Vector3 (20, 20, 20);

		public bool SyncToDevice = false;

		public bool ReduceGpsAccuracy = true;

		public Gps Origin = DefaultGps;

		public bool IsReady { get; private set; }

		public bool UsingDebugGps { get { return PlayerPrefs.HasKey(DebugGpsKey); }}
		public bool LocationEnabledByUser { get { return _locationService != null ? _locationService.isEnabledByUser : false; }}
		public LocationServiceStatus DeviceStatus { get { return _locationService != null ? _locationService.status : LocationServiceStatus.Stopped; }}

		private LocationService _locationService;

		protected override void InitService()
		{
			if (SyncToDevice) LoadDeviceLocation();

			IsReady = true;
		}

		private void Update()
		{
			// A stored debug coordinate takes precedence, so device readings are ignored while the
			// key exists. Origin only changes once the service that LoadDeviceLocation started
			// reports Running.
			if (!PlayerPrefs.HasKey(DebugGpsKey) && _locationService != null && _locationService.status == LocationServiceStatus.Running)
			{
				Origin.Sync(_locationService.lastData.latitude, _locationService.lastData.longitude);

				if (ReduceGpsAccuracy) Origin.Reduce(GpsAccuracy);
			}
		}

		public void SetDebugGps(Gps gps)
		{
			Debug.Log("Setting GPS " + gps.Latitude + "," + gps.Longitude);
			SetDebugGps(gps.Latitude, gps.Longitude);
		}

		public void SetDebugGps(double latitude, double longitude)
		{
			Debug.Log("Overriding debug GPS to: " + latitude + "," + longitude);
			// Invariant culture keeps the dot as the decimal separator, so the comma between the
			// two values is the only one Parse splits on.
			PlayerPrefs.SetString(DebugGpsKey, latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
			LoadDeviceLocation();
		}

		public void ClearDebugGps()
		{
			Debug.Log("Clearing debug GPS.");
			PlayerPrefs.DeleteKey(DebugGpsKey);
			LoadDeviceLocation();
		}

		public void LoadDeviceLocation()
		{
			Debug.Log("LoadDeviceLocation");

			_locationService = _locationService ?? new LocationService();

			// The order sets priority: the debug coordinate comes first, then the default when the
			// user has not allowed location, and otherwise the device service. Device readings
			// reach Origin later through Update.
			if (PlayerPrefs.HasKey(DebugGpsKey))
			{
				_locationService.Stop();

				Debug.Log("Setting GPS origin to debug GPS ...");
				Origin = Gps.Parse(PlayerPrefs.GetString(DebugGpsKey));

				if (ReduceGpsAccuracy) Origin.Reduce(GpsAccuracy);
				
				return;
			}
			
			if (!_locationService.isEnabledByUser)
			{
				Origin = DefaultGps;

				if (ReduceGpsAccuracy) Origin.Reduce(GpsAccuracy);

				Debug.LogWarning("User did not give access to use device location!");
				return;
			}

			_locationService.Start();

			Debug.Log("Setting GPS origin to devices GPS ...");
		}

		// Sync all GpsLocation to their current GPS
		public void SyncAll () {
			GpsLocation[] gpsLocations = FindObjectsOfType<GpsLocation> ();
			foreach (GpsLocation gpsLoc in gpsLocations) {
				Sync (gpsLoc.gameObject, gpsLoc.Gps, gpsLoc.transform.position.y);
			}
		}

		public void Sync(GameObject target, double latitude, double longitude, double elevation)
		{
			target.transform.position = ToWorldPoint(new Gps(latitude, longitude), elevation);
		}

		public void Sync(GameObject target, Gps gps, double elevation)
		{
			target.transform.position = ToWorldPoint(gps, elevation);
		}
		
		public Vector3 ToWorldPoint(double latitude, double longitude, double elevation)
		{
			return ToWorldPoint(new Gps (latitude, longitude), elevation);
		}

		public Vector3 ToWorldPoint(Gps gps, double elevation)
		{
			var origin = ToWebMercator (Origin);
			var other = ToWebMercator (gps);

			// Offsets are origin minus target, so a target east of Origin (larger X) lands at
			// negative local x, and one north of it lands at negative z.
			var xDiff = origin.X - other.X;
			var zDiff = origin.Y - other.Y;

			var scale = transform.localScale;

			// Elevation goes to y unscaled. X and z are Mercator metres times this object's scale,
			// and the result is shifted by its position.
			Vector3 offset = new Vector3 ((float)xDiff * scale.x, (float)elevation, (float)zDiff * scale.z);

			return offset + transform.position;
		}

		private const double SemiMajorAxis = 6378137.0;
		private const double DegreesToRadians = 0.017453292519943295;
		/// <summary>
		/// This is half of SemiMajorAxis. R/2·ln((1+sin φ)/(1−sin φ)) equals R·ln(tan(π/4+φ/2)),
		/// the spherical Mercator northing.
		/// </summary>
		private const double NorthingConstant = 3189068.5;

		private Point2D ToWebMercator(Gps gps)
		{
			var x = SemiMajorAxis * (gps.Longitude * DegreesToRadians);

			var latitudeInRadians = gps.Latitude * DegreesToRadians;

			// At latitude ±90 one side of the fraction is zero, so y becomes infinite.
			var y = NorthingConstant * System.Math.Log((1.0 + System.Math.Sin(latitudeInRadians)) / (1.0 - System.Math.Sin(latitudeInRadians)));
		 
			return new Point2D (x, y);
		}
	}

	[System.Serializable]
	public class Gps
	{
		public double Latitude;
		public double Longitude;

		public Gps(double latitude, double longitude)
		{
			Sync(latitude, longitude);
		}

		public void Sync(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public void Reduce(int decimals)
		{
			// Math.Round only accepts 0 to 15 decimals, so the clamp keeps out-of-range requests
			// from throwing.
			decimals = Mathf.Clamp(decimals, 0, 15);

			Latitude = System.Math.Round(Latitude, decimals);
			Longitude = System.Math.Round(Longitude, decimals);
		}

		public double Distance(Gps target)
		{
			return Distance(this, target);
		}
		
		public override string ToString()
		{
			return Latitude + "," + Longitude;
		}
		
		public static double Distance(Gps a, Gps b)
		{
			return Distance(a.Latitude, a.Longitude, b.Latitude, b.Longitude);
		}

		public static double Distance(double lat1, double long1, double lat2, double long2) {
			double R = 6371; // Radius of the earth in km

			var lat1Rad = Mathf.Deg2Rad * (lat1);
			var long1Rad = Mathf.Deg2Rad * (long1);
			var lat2Rad = Mathf.Deg2Rad * (lat2);
			var long2Rad = Mathf.Deg2Rad * (long2);

			// Spherical law of cosines: R is in kilometres and the return value is converted to
			// metres.
			var c =
				System.Math.Sin(lat1Rad) * System.Math.Sin(lat2Rad) +
				System.Math.Cos(lat1Rad) * System.Math.Cos(lat2Rad) * System.Math.Cos(long1Rad - long2Rad);

			// Rounding can push c slightly past ±1 for identical or antipodal points, which would
			// make Acos return NaN; the clamp prevents that.
			var a = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, c)));

			var d = R * a;

			// Distance
	 		return d * 1000;
		}

		public static Gps Parse(string location)
		{
			// Input without a comma yields 0,0 instead of throwing.
			if (!location.Contains(","))
			{
				return new Gps(0, 0);
			}

			string[] coordinates = location.Trim ().Split (new [] {','});

			// Only the first two fields are read. A non-numeric field makes double.Parse throw.
			return new Gps(double.Parse (coordinates[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse (coordinates[1], System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
