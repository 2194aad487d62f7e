/*
 * Moves a laser bolt toward the camera. When it comes within 1.5 units, it asks BlockCalculator
 * whether the shot on its side was blocked. The result is raised through OnTargetReached. When
 * executeHitAction is set, the Player also records a shot plus either a block or damage. A bolt is
 * destroyed on arrival or one second after Start, whichever comes first.
 */
using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	public class Laser : MonoBehaviour {
		
		public SHOT_POSITION position;

		public bool executeHitAction = true;

		public int damage = 1;

		public delegate void LaserReachedTarget(bool blocked);

		public event LaserReachedTarget OnTargetReached;

		private BlockCalculator blockCalculator;

		private Player playerInstance;

		public bool wasLookingAtTarget;

		private GameManager manager;

		/// <summary>
		/// The lookups run before the yield, so they are set before the first Update.
		/// </summary>
		private IEnumerator Start() {
			manager = (GameManager)FindObjectOfType(typeof(GameManager));
			blockCalculator = FindObjectOfType<BlockCalculator>();
			playerInstance = FindObjectOfType<Player>();

			yield return new WaitForSeconds(1);
			Destroy(this.gameObject);
		}

		void Update () {
			// Movement is not scaled by deltaTime, so laserSpeed is in units per frame.
			transform.position += transform.forward * (float) manager.difficulty.current.laserSpeed;

			if (Vector3.Distance(transform.position, Camera.main.transform.position) < 1.5f)
			{
				// The shot is counted before the block check, so every arrival counts, blocked or
				// not.
				if (executeHitAction) {
					playerInstance.AddShot();
				}

				if (blockCalculator.CheckBlock(position))
				{

					if (OnTargetReached != null) {
						OnTargetReached(true);
					}

					if (executeHitAction) {
						onBlock();
					}
				}
				else
				{
					if (OnTargetReached != null) {
						OnTargetReached(false);
					}
					if (executeHitAction) {
						onMiss();
					}
				}

				// Destroying on arrival keeps the same bolt from being judged again on a later
				// frame.
				Destroy(this.gameObject);
			}
		}

		private void onBlock()
		{
			playerInstance.BlockMade(this.gameObject.transform.position, blockCalculator.SaberPosition);
		}

		private void onMiss()
		{
			playerInstance.TakeDamage(damage, position);
		}
	}
}
