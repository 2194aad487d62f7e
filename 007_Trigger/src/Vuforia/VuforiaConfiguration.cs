/*
 * Vuforia configuration type with no members beyond its inherited abstract configuration.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vuforia
{
    public class VuforiaConfiguration : VuforiaAbstractConfiguration
    {
        public VuforiaConfiguration()
        {
        }
    }
}
