/*
 * Vuforia VuMark component that adds nothing to the behaviour it inherits.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vuforia
{
    public class VuMarkBehaviour : VuMarkAbstractBehaviour
    {
        public VuMarkBehaviour()
        {
        }
    }
}
