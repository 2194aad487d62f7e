/*
 * Defines a Unity component whose Start callback has an empty body, so attaching it adds no
 * behavior.
 */
using UnityEngine;

public class DLLTest : MonoBehaviour
{
    void Start()
    {
    }

}
