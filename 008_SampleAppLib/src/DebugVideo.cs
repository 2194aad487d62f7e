/*
 * An empty component with no fields or callbacks, so attaching it changes nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DebugVideo : MonoBehaviour
{
}
