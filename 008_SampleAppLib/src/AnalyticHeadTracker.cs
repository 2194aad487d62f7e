using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Samples the head orientation (the gyro's attitude) every SampleInterval seconds of playback and,
/// on Finish, sends the samples and the experience's length.
/// </summary>
public class AnalyticHeadTracker : MonoBehaviour {

	/// <summary>
	/// One sample: seconds since playback began and the head's Euler angles in degrees.
	/// </summary>
	public struct HeadTrackData {
		public float Time;
		public float X;
		public float Y;
		public float Z;
	}

	public float SampleInterval = 1f;

	List<HeadTrackData> samples = new List<HeadTrackData>();
	float startTime;
	float nextSample;
	bool finished = false;

	void Start() {
		startTime = Time.time;
		nextSample = startTime;
	}

	void Update() {
		if (finished || Time.time < nextSample)
			return;
		nextSample += SampleInterval;
		Vector3 angles = Input.gyro.attitude.eulerAngles;
		samples.Add(new HeadTrackData { Time = Time.time - startTime, X = angles.x, Y = angles.y, Z = angles.z });
	}

	public void Finish() {
		if (finished)
			return;
		finished = true;
		Analytics.HeadTracking(samples);
		Analytics.VideoTime(Settings.CurrentVideo, Time.time - startTime);
	}
}
