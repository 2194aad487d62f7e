/*
 * Parses a tab-separated string table once, keeps the first instance across scenes, and looks
 * strings up by id and Settings.Locale. In row two, every column after the first names a locale.
 * Each later row holds an id and then one value per locale. UpdateLocalization makes every
 * LocalizedLabel in the scene relocalize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviour {

	#region Singleton
	private static LocalizationManager _instance;
	public static LocalizationManager Instance
	{
		get{ 
			return _instance; 
		}
	}
	#endregion

	#region Properties
	/// Current locale
	private string currentLocale {
		get {
			return Settings.Locale;
		}
	}

	/// Strings data
	public TextAsset csv;
	public Dictionary<string, Dictionary<string, string>> Strings;
	#endregion

	#region FuncsAndCoros
	public void Awake(){

		// We need an instance to be able to reference later
		if( _instance != null && _instance != this ) {
			DestroyImmediate(this);
		} else {
			_instance = this;
			DontDestroyOnLoad(_instance);

			/// Break apart the lines and record the strings
			List<string[]> lines = new List<string[]>();

			foreach( string l in csv.text.Split(new char[]{'\n'}) )
			{
				// Split along the tabs
				string[] split = l.Split(new char[]{'\t'});
				lines.Add( split );
			}

			/// Second row is the locale id's
			string[] localeIds = lines[1];

			/// Record all of the locales
			List<string> localeSettings = new List<string>();
			for( int i=1; i < localeIds.Length; i++ ){
				localeSettings.Add( localeIds[i].Trim() );
			}

			/// Now store the values along with the key
			Strings = new Dictionary<string, Dictionary<string, string>>( StringComparer.InvariantCultureIgnoreCase );
			for( int i=2; i < lines.Count; i++ )
			{
				Strings[ lines[i][0] ] = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
				for( int j=0; j < localeSettings.Count; j++ )
				{
					// Rows with fewer cells get a placeholder for each missing locale, and quotes
					// and line-end characters are trimmed from values.
					if( lines[i].Length > j+1 )
						Strings[ lines[i][0] ][ localeSettings[j] ] = lines[i][j+1].Trim(new char[]{'"', '\r','\n'});
					else 
						Strings[ lines[i][0] ][ localeSettings[j] ] = "NOT SET " + lines[i][0];
				}
			}
		}
	}

	public string GetString( string id )
	{
		if( String.IsNullOrEmpty( currentLocale ) ){
			Debug.LogError("Locale is not yet!");
			return "Locale not set! (" + id + ")";
		} else if( !Strings.ContainsKey( id ) ) {
			Debug.LogError("Invalid localization string: " + id);
			return "INVALID_ID: " + id; 
		} else if( !Strings[id].ContainsKey(currentLocale) ) {
			// An unknown locale falls back to the en column, and literal backslash-n pairs become
			// real newlines.
			Debug.LogError("Invalid locale: '" + currentLocale + "'");
			return Strings[id]["en"].Replace("\\n", "\n");
		}
		
		else return Strings[id][currentLocale].Replace("\\n", "\n");
	}

	public void UpdateLocalization(){
		LocalizedLabel[] labels = GameObject.FindObjectsOfType<LocalizedLabel>();
		foreach( LocalizedLabel l in labels ){
			l.Localize();
		}
	}
	#endregion
}
