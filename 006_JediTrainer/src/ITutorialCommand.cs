/*
 * Tutorial step contract: executed with its manager, updated, raising completion.
 */
using UnityEngine;

namespace JediTrainer
{
	public delegate void CommandComplete();

	public interface ITutorialCommand 
	{
		void Execute(TutorialManager manager);
		void Update();

		event CommandComplete OnCommandComplete;
	}
}
