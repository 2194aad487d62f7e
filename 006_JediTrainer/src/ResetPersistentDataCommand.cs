namespace JediTrainer
{
	/// <summary>
	/// Clears all of the tutorial's counts, then completes.
	/// </summary>
	class ResetPersistentDataCommand : TutorialCommandBase
	{
		public override void Execute(TutorialManager manager)
		{
			manager.persistentPlayerData.shotsTaken = 0;
			manager.persistentPlayerData.blocksMade = 0;
			manager.persistentPlayerData.recentHits = 0;
			fireComplete();
		}
	}
}
