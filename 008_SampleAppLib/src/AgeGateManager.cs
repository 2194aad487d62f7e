/*
 * Shows each object in DisableOnGate while Settings.AgeGated is false and hides it while true; the
 * last instance to awake is exposed statically.
 */
using UnityEngine;
using System.Collections.Generic;

public class AgeGateManager : MonoBehaviour {

	private static AgeGateManager _instance;
	public static AgeGateManager Instance
	{
		get{ 
			return _instance; 
		}
	}
	
	public List<GameObject> DisableOnGate;

	public void Awake(){
		_instance = this;
	}

	public void UpdateGate(){
		foreach( GameObject g in DisableOnGate )
		{
			g.SetActive( !Settings.AgeGated);
		}
	}
}
