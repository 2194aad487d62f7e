/*
 * Logs an analytics event name and reports whether its JSON package parses with LitJson, returning
 * true only for a non-null parse result.
 */
using System;
using UnityEngine;

using LitJson;

namespace ZallaNo
{
    
    public class AnalyticsManager : MonoBehaviour
    {

        public static bool handleAnalyticsEvent(string eventName, string jsonPackage) {
            UnityEngine.Debug.Log("AnalyticsManager: handleAnalyticsEvent: " + eventName);
            try
            {
                // A parse exception is logged in the catch and gives false, as does a null parse
                // result.
                JsonData data = JsonMapper.ToObject(jsonPackage);
                if (data != null)
                {
                    return true;
                }
            }
            catch(Exception e) 
            {
                UnityEngine.Debug.Log("analytics JSON found invalid: " + e.ToString());
                return false;
            }
            return false;
        }

    }

}
