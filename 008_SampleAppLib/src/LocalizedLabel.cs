/*
 * Reads its own Text content as a localization id on Awake and replaces that content with the
 * localized string on Start and on each enable.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour {

	string id;

	public void Awake(){
		id = GetComponent<Text>().text.Trim();
	}

	public void Start(){
		Localize ();
	}

	public void OnEnable()
	{
		Localize ();
	}

	public void Localize(){
		
		if( LocalizationManager.Instance == null ) return;

		Debug.Log(id);
		if( String.IsNullOrEmpty( id ) ) Awake ();
		string localizedValue = LocalizationManager.Instance.GetString(id);
		GetComponent<Text>().text = localizedValue;
	}
}
