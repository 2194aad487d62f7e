/*
 * Holds landmark entries deserialized from data: a name, a "lat,long"-style location string,
 * display text, and a start and end time in seconds since 1970-01-01. Landmarks wraps the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trigger.Service;
using UnityEngine;

namespace Trigger
{
    [Serializable]
    public class Location
    {
        public string name;
        public string location;
        public string display;
        public double from_time;
        public double to_time;

        private Gps _gps;

        /// <summary>
        /// Treats from_time as seconds after 1970-01-01. For example, 86400 gives 1970-01-02.
        /// </summary>
        public DateTime StartTime { get { DateTime dt = new DateTime(1970, 1, 1); return dt.AddSeconds(from_time); } }
        public DateTime EndTime { get { DateTime dt = new DateTime(1970, 1, 1); return dt.AddSeconds(to_time); } }
        /// <summary>
        /// Parses the location string on first access and caches the result for later reads.
        /// </summary>
        public Gps Gps { get { return _gps = _gps ?? Gps.Parse(location); } }
        public float threshold = 1000f;
        /// <summary>
        /// Requires a non-empty name, display and location, a comma in the location, and two
        /// positive times.
        /// </summary>
        public bool Valid {
            get {
                if (string.IsNullOrEmpty(location) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(display))
                {
                    return false;
                }

                return location.Contains(",") && from_time > 0 && to_time > 0;
            }
        }
    }

    [Serializable]
    public class Landmarks
    {
        public List<Location> Locations;
    }
}
