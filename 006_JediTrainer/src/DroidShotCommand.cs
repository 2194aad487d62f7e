using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// One tutorial shot from a side: an optional shot indicator first, then the laser. Its end is
	/// counted in the tutorial's data (a miss as a recent hit); executeHitAction also lets it count
	/// and hurt as in a level. Completes a delay after the laser arrives.
	/// </summary>
	class DroidShotCommand : TutorialCommandBase
	{
		private SHOT_POSITION position;
		private bool indicate;
		private bool executeHitAction;
		private float indicatorTime;
		private float delay;
		private TutorialManager manager;
		private Laser laser;

		public DroidShotCommand(SHOT_POSITION position, bool indicate, bool executeHitAction, float indicatorTime, float delay)
		{
			this.position = position;
			this.indicate = indicate;
			this.executeHitAction = executeHitAction;
			this.indicatorTime = indicatorTime;
			this.delay = delay;
		}

		public override void Execute(TutorialManager manager)
		{
			this.manager = manager;
			if (indicate)
			{
				TrainerDroid droid = manager.gameManager.trainer;
				droid.indicators.Indicate(position, INDICATOR.SHOT, indicatorTime);
				droid.sounds.PlaySound(Droid3DSounds.SOUNDS.SHOT_INDICATOR, position);
				manager.OnDelayComplete += new TutorialManager.DelayCompleteDelegate(HandleOnIndicatorComplete);
				manager.DoDelay(indicatorTime);
			}
			else
			{
				fire();
			}
		}

		void HandleOnIndicatorComplete()
		{
			manager.OnDelayComplete -= new TutorialManager.DelayCompleteDelegate(HandleOnIndicatorComplete);
			fire();
		}

		void fire()
		{
			TrainerDroid droid = manager.gameManager.trainer;
			droid.shotPosition = position;
			laser = droid.Fire(1, "FrontLeft");
			laser.executeHitAction = executeHitAction;
			laser.OnTargetReached += new Laser.LaserReachedTarget(HandleOnTargetReached);
		}

		void HandleOnTargetReached(bool blocked)
		{
			laser.OnTargetReached -= new Laser.LaserReachedTarget(HandleOnTargetReached);
			laser = null;

			manager.persistentPlayerData.shotsTaken++;
			if (blocked)
			{
				manager.persistentPlayerData.blocksMade++;
			}
			else
			{
				manager.persistentPlayerData.recentHits++;
			}
			Debug.Log("Tutorial shot " + (blocked ? "blocked" : "hit"));

			manager.OnDelayComplete += new TutorialManager.DelayCompleteDelegate(HandleOnDelayComplete);
			manager.DoDelay(delay);
		}

		void HandleOnDelayComplete()
		{
			manager.OnDelayComplete -= new TutorialManager.DelayCompleteDelegate(HandleOnDelayComplete);
			manager = null;
			fireComplete();
		}
	}
}
