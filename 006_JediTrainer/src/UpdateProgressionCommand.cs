/*
 * Copies the tutorial's shot and block counts to the player, then completes at once.
 */
namespace JediTrainer
{
	class UpdateProgressionCommand : TutorialCommandBase
	{
		public override void Execute(TutorialManager manager)
		{
			manager.updateProgression();
			fireComplete();
		}
	}
}
