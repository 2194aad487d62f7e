/*
 * Provides a static SendMessage method whose body takes no action on the message it is given.
 */
using UnityEngine;
using JediTrainer;

using LitJson;



namespace JediTrainer
{
	public class CommunicationWrapper
	{
		static public void SendMessage (string msg)
		{
		}

	}
}
