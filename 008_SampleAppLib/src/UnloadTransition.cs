/*
 * Loads a go-between scene that frees unused assets, then loads the scene Goto stored.
 */
using UnityEngine;
using System.Collections;

public class UnloadTransition : MonoBehaviour
{
    static string NextScene;

    public static void Goto(string scene)
    {
        // Static, so the value survives the scene load.
        NextScene = scene;
        Application.LoadLevel("unloadscene");
    }

    public IEnumerator Start()
    {
        yield return null;
        yield return Resources.UnloadUnusedAssets();
        yield return null;
        Application.LoadLevel(NextScene);
    }
}
