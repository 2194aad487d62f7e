namespace JediTrainer
{
	/// <summary>
	/// A prompt that praises when no hit was taken since the recent count was last reset, and
	/// corrects otherwise.
	/// </summary>
	class ConditionalPromptCommand : TutorialCommandBase
	{
		private string passText;
		private string failText;
		private ShowPromptCommand promptCommand;

		public ConditionalPromptCommand(string passText, string failText)
		{
			this.passText = passText;
			this.failText = failText;
		}

		public override void Execute(TutorialManager manager)
		{
			promptCommand = new ShowPromptCommand(manager.persistentPlayerData.recentHits > 0 ? failText : passText);
			promptCommand.OnCommandComplete += new CommandComplete(HandleOnPromptComplete);
			promptCommand.Execute(manager);
		}

		void HandleOnPromptComplete()
		{
			promptCommand.OnCommandComplete -= new CommandComplete(HandleOnPromptComplete);
			promptCommand = null;
			fireComplete();
		}
	}
}
