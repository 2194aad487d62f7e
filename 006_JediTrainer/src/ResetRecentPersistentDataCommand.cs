/*
 * Tutorial step that sets the player's recentHits to zero, then calls fireComplete within the same
 * Execute call.
 */
namespace JediTrainer
{
    internal class ResetRecentPersistentDataCommand : TutorialCommandBase
    {
        public override void Execute(TutorialManager manager)
        {
            manager.persistentPlayerData.recentHits = 0;
            fireComplete();
        }
    }
}
