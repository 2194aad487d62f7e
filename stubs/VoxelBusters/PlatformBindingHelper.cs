// Stands in for VoxelBusters Native Plugins' PlatformBindingHelper, which relays the phone's
// callbacks to the plug-in; there is no phone here, so it holds nothing.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class PlatformBindingHelper : MonoBehaviour
    {
    }
}
