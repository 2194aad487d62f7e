// Stands in for Google Cardboard's StereoController, which renders a camera once per eye; here it
// only keeps its setting.
using UnityEngine;

public class StereoController : MonoBehaviour
{
    public float matchMonoFOV = 0;
}
