using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Utils
{
    /// <summary>
    /// Copies Value into the float property PropertyName of this object's graphic material each
    /// frame, so that scripts and animations can drive a shader value.
    /// </summary>
    [RequireComponent(typeof(Graphic))]
    public class MaterialPropertyAnimator : MonoBehaviour
    {
        public string PropertyName;
        public float Value;

        protected void Update()
        {
            GetComponent<Graphic>().material.SetFloat(PropertyName, Value);
        }
    }
}
