/*
 * Builds video-playback analytics events and sends each one through
 * CyteraLoader.Instance.sendAnalyticsEvent, with an event name from the static strings and a JSON
 * body. Play events use hand-built JSON, while playback length and head-tracking samples are
 * serialized with FullSerializer and printed as compressed JSON. Exceptions thrown while sending
 * are logged with Debug.LogException instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using ZallaNo;
using FullSerializer;
using UnityEngine;

public class Analytics
{
    /// <summary>
    /// These names go in as the first argument of sendAnalyticsEvent, and because the fields are
    /// not readonly, assigning one changes every later event that uses it.
    /// </summary>
    public static string FirstLaunch = "RT_Launch_Unique";
    public static string Launch = "RT_Launch";
    public static string ExperiencePlayedFirst = "RT_ExpPlay_Unique";
    public static string ExperiencePlayed = "RT_ExpPlay";
    public static string ExperienceLength = "RT_ExpLength";
    public static string HeadTrack = "RT_Headtrack";
    /// <summary>
    /// FullSerializer writes these field names as the JSON keys of the ExperienceLength body.
    /// </summary>
    public struct VideoTimeData
    {
        public string VideoID;
        public float Length;
    }

    private struct VideoHeadtrackData
    {
        public string VideoID;
        public List<AnalyticHeadTracker.HeadTrackData> TrackData;
    }

    public static void VideoPlayed(VideoData videoData, int plays)
    {
        // A count of 1 sends the first-play event and then the ordinary play event, while any
        // other count sends only the ordinary one.
        if (plays == 1)
        {
            try
            {
                // For an ID of abc, the body is { "videoID": "abc" }.
                var body = "{ \"videoID\": \"" + videoData.ID + "\"" + " }";
                CyteraLoader.Instance.sendAnalyticsEvent(Analytics.ExperiencePlayedFirst, body);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        try
        {
            var body = "{ \"videoID\": \"" + videoData.ID + "\"" + " }";
            CyteraLoader.Instance.sendAnalyticsEvent(Analytics.ExperiencePlayed, body);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static void VideoTime(VideoData currentVideo, float length)
    {
        var videoTime = new VideoTimeData {Length = length, VideoID = currentVideo.ID};

        fsSerializer serializer = new fsSerializer();
        fsData data;
        // This call is outside the try, so an exception from serialization reaches the caller
        // instead of being logged.
        serializer.TrySerialize(typeof(VideoTimeData), videoTime, out data).AssertSuccessWithoutWarnings();

        try
        {
            var json = FullSerializer.fsJsonPrinter.CompressedJson(data);
            CyteraLoader.Instance.sendAnalyticsEvent(Analytics.ExperienceLength, json);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        
    }

    public static void HeadTracking(List<AnalyticHeadTracker.HeadTrackData> trackData)
    {
        fsData data;
        VideoHeadtrackData headtrackData = new VideoHeadtrackData();
        headtrackData.TrackData = trackData;
        // The ID is read from Settings.CurrentVideo at send time, not taken from the track data.
        headtrackData.VideoID = Settings.CurrentVideo.ID;

        fsSerializer serializer = new fsSerializer();
        serializer.TrySerialize(typeof(VideoHeadtrackData), headtrackData, out data).AssertSuccessWithoutWarnings();

        try
        {
            CyteraLoader.Instance.sendAnalyticsEvent(Analytics.HeadTrack, FullSerializer.fsJsonPrinter.CompressedJson(data));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

}
