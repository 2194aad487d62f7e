namespace JediTrainer
{
	/// <summary>
	/// Tutorial counts kept across its commands: all shots, blocks, and hits since the last reset
	/// of the recent count.
	/// </summary>
	public class PersistentPlayerData
	{
		public int shotsTaken;
		public int blocksMade;
		public int recentHits;
	}
}
