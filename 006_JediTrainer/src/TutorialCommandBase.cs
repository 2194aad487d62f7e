/*
 * Base for tutorial steps: TutorialManager calls Update each frame on the running step, and
 * fireComplete raises OnCommandComplete if anyone listens.
 */
namespace JediTrainer
{
	abstract class TutorialCommandBase : ITutorialCommand 
	{
		public abstract void Execute(TutorialManager manager);

		public event CommandComplete OnCommandComplete;

		public virtual void Update ()
		{

		}

		protected void fireComplete()
		{
			if (OnCommandComplete != null)
			{
				OnCommandComplete();
			}
		}
	}
}
