/*
 * Routes string messages to handlers by type: each message is parsed as JSON, its "type" field
 * picks a handler registered through RegisterHandler, and that handler receives the whole raw
 * message string. Messages whose type has no handler are only logged as warnings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Trigger.Service
{
	public class CallbackService : Service<CallbackService>
	{
		public string GameObjectName                       { get { return this.gameObject.name; } }
		public string MethodName                           { get { return "HandleCallbackMessage"; } }

		Dictionary<string, Action<string>> _handlers;

		protected override void InitService()
		{
			_handlers = new Dictionary<string, Action<string>>();
		}

		protected void HandleCallbackMessage( string message )
		{
			Json callbackParams = new Json( message );
			string key = callbackParams.ToString( "type" );

			if( _handlers.ContainsKey( key ) ) {
				Debug.Log( "CallbackService.HandleCallbackMessage: dispatching message [" + message + "]" );
				Action<string> call = _handlers[key];
				call( message );
			}
			else {
				Debug.LogWarning( "CallbackService.HandleCallbackMessage: unknown message [" + message + "]" );
			}
		}

		public void RegisterHandler( string messageType, Action<string> handler )
		{
			// Assigning through the indexer replaces any handler already registered for this type,
			// so only the last one registered receives messages.
			_handlers[messageType] = handler;
		}
	}
}
