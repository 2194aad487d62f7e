/*
 * Vuforia word-tracking component adding nothing beyond its inherited abstract behaviour.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vuforia
{
    public class WordBehaviour : WordAbstractBehaviour
    {
        public WordBehaviour()
        {
        }
    }
}
