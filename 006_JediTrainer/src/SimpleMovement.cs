using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	/// <summary>
	/// The droid's part of a level between patterns: waits the attack delay, maybe moves, then
	/// starts the next pattern. After the last attack it ends the level.
	/// </summary>
	public class SimpleMovement : DroidState
	{
		private void Start ()
		{
			StartCoroutine (NextAttack ());
		}

		IEnumerator NextAttack ()
		{
			GameManager manager = FindObjectOfType<GameManager> ();
			DifficultyLevel level = manager.difficulty.current;

			if (droid.attacksMade >= level.attackCount) {
				manager.SetState<EndTransitionState> ();
				yield break;
			}

			yield return new WaitForSeconds (level.attackDelay.random);

			if (droid.attacksMade > 0 && UnityEngine.Random.value < level.chanceOfMovementBetweenAttacks) {
				yield return StartCoroutine (droid.Reposition (level));
			}

			droid.attacksMade++;
			droid.SetState<DroidPattern> ();
		}
	}
}
