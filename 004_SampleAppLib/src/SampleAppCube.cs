/*
 * Empty Unity component that declares no fields or methods of its own.
 */
using UnityEngine;

namespace SampleAppLib {
	public class SampleAppCube : MonoBehaviour {
	}
}
