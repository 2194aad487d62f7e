/*
 * Instantiates Prefabs once per run, guarded by a static flag shared by every instance, and
 * instantiates LatePrefabs two frames later. Later Awake, OnEnable or scene-load calls do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class LoadPrefabsOnStartup : MonoBehaviour
{
	static bool setup = false;

	public List<GameObject> Prefabs;
	public List<GameObject> LatePrefabs;

	void Awake()
	{
		Setup ();
	}

	void OnLevelWasLoaded( int level ){
		Setup();
	}

	void OnEnable(){
		Setup ();
	}

	void Setup()
	{
		if( !setup ){
			setup = true;
			foreach( GameObject g in Prefabs ) {
				GameObject.Instantiate (g);
			}

			StartCoroutine (LateSetup ());
		}
	}

	IEnumerator LateSetup()
	{
		yield return null;
		yield return null;

		foreach( GameObject g in LatePrefabs ) {
			GameObject.Instantiate (g);
		}
	}
}
