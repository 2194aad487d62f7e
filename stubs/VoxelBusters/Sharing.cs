// Stands in for VoxelBusters Native Plugins' Sharing (the phone's share sheet); the program calls
// none of its members.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class Sharing : MonoBehaviour
    {
    }
}
