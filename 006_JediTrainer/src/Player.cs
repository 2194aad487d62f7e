using UnityEngine;

namespace JediTrainer
{
	/// <summary>
	/// The person holding the saber: counts the shots that reach them and the blocks made, and
	/// tells listeners of blocks and hits.
	/// </summary>
	public class Player : MonoBehaviour
	{
		public delegate void LaserBlockedDelegate (Vector3 blockCoords, SABER_POSITION saberPosition);

		public event LaserBlockedDelegate OnLaserBlocked;

		public delegate void HitTakenDelegate (SHOT_POSITION shotPosition);

		public event HitTakenDelegate OnHitTaken;

		public int totalShots;
		public int blocksMade;
		public int damageTaken;

		/// <summary>
		/// Clears the counts for a new level.
		/// </summary>
		public void Init ()
		{
			totalShots = 0;
			blocksMade = 0;
			damageTaken = 0;
		}

		public void AddShot ()
		{
			totalShots++;
		}

		public void BlockMade (Vector3 blockCoords, SABER_POSITION saberPosition)
		{
			blocksMade++;
			if (OnLaserBlocked != null) {
				OnLaserBlocked (blockCoords, saberPosition);
			}
		}

		public void TakeDamage (int damage, SHOT_POSITION shotPosition)
		{
			damageTaken += damage;
			if (OnHitTaken != null) {
				OnHitTaken (shotPosition);
			}
		}

		/// <summary>
		/// The side the saber leans to from the gyro roll: past the given degrees one way is LEFT,
		/// the other way RIGHT, in between MIDDLE (the same bands as BlockCalculator).
		/// </summary>
		public SABER_POSITION GetSaberPosition (float degrees)
		{
			float roll = FindObjectOfType<GyroController> ().roll;
			if (roll > degrees && roll < 180) {
				return SABER_POSITION.LEFT;
			}
			if (roll > 180 && roll < 360 - degrees) {
				return SABER_POSITION.RIGHT;
			}
			return SABER_POSITION.MIDDLE;
		}
	}
}
