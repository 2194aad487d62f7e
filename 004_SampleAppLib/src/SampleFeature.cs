/*
 * AbstractRenneZoFeature subclass whose startup override only logs a message and leaves the
 * received JSON string unused.
 */
using UnityEngine;

namespace SampleAppLib
{
    public class SampleFeature : ZallaNo.AbstractRenneZoFeature
    {
        public override void HandleFeatureStartup(string json)
        {
            Debug.Log("Got the feature startup!!!");
        }
    }
}
