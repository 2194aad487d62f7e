using UnityEngine;
using System.Collections.Generic;

namespace JediTrainer
{
	/// <summary>
	/// The player's best stars per level. The host keeps them between runs: they come in with the
	/// startup config and every change is sent back as a progress event.
	/// </summary>
	public class PlayerProgression : MonoBehaviour
	{
		public LevelProgress[] progress = new LevelProgress[0];

		public bool tutorialCompleted;

		/// <summary>
		/// The stored entry for the level. When the host's progress holds none, a 0-star entry is
		/// stored for it and returned, so a later save fills it.
		/// </summary>
		public LevelProgress GetProgressionForLevel (int phase, int level)
		{
			foreach (LevelProgress p in progress) {
				if (p.phase == phase && p.level == level) {
					return p;
				}
			}
			LevelProgress added = new LevelProgress ();
			added.phase = phase;
			added.level = level;
			List<LevelProgress> all = new List<LevelProgress> (progress);
			all.Add (added);
			progress = all.ToArray ();
			return added;
		}

		/// <summary>
		/// Keeps the better of the stored and the new stars, then tells the host.
		/// </summary>
		public void SetProgression (int phase, int level, int stars)
		{
			LevelProgress p = GetProgressionForLevel (phase, level);
			if (stars > p.starScore) {
				p.starScore = stars;
			}
			AnalyticsController.logGameProgressEvent ();
		}

		/// <summary>
		/// True while no level has any stars.
		/// </summary>
		public bool CheckIsFirstRun ()
		{
			foreach (LevelProgress p in progress) {
				if (p.starScore > 0) {
					return false;
				}
			}
			return true;
		}
	}
}
