using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// Messages to and from the native host application are passed as JSON strings.
	/// </summary>
	public interface INativeInterface
	{
		void StartUp( string startup_json );
		void RecieveEvent( string event_json );
		void CallExternEvent( string eventType, string event_data );
	}
}
