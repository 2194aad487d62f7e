namespace JediTrainer
{
	/// <summary>
	/// Shows one indicator of the droid (light and sound) for a side, then completes after its
	/// duration and a further delay.
	/// </summary>
	class DroidIndicatorCommand : TutorialCommandBase
	{
		private INDICATOR type;
		private SHOT_POSITION position;
		private float duration;
		private float delay;
		private TutorialManager manager;

		public DroidIndicatorCommand(INDICATOR type, SHOT_POSITION position, float duration, float delay)
		{
			this.type = type;
			this.position = position;
			this.duration = duration;
			this.delay = delay;
		}

		public override void Execute(TutorialManager manager)
		{
			this.manager = manager;
			TrainerDroid droid = manager.gameManager.trainer;
			droid.indicators.Indicate(position, type, duration);
			droid.sounds.PlaySound(type == INDICATOR.PATTERN ? Droid3DSounds.SOUNDS.INDICATOR : Droid3DSounds.SOUNDS.SHOT_INDICATOR, position);

			manager.OnDelayComplete += new TutorialManager.DelayCompleteDelegate(HandleOnDelayComplete);
			manager.DoDelay(duration + delay);
		}

		void HandleOnDelayComplete()
		{
			manager.OnDelayComplete -= new TutorialManager.DelayCompleteDelegate(HandleOnDelayComplete);
			manager = null;
			fireComplete();
		}
	}
}
