/*
 * Tutorial step that shows the prompt with its text and an optional first icon, then finishes when
 * the prompt's out transition completes.
 */
using UnityEngine;

namespace JediTrainer
{
	class ShowPromptCommand : TutorialCommandBase
	{
		private string promptText;
		private bool showIcon;
		private TutorialManager manager;


		public ShowPromptCommand(string promptText, bool showIcon)
		{	
			this.showIcon = showIcon;
			this.promptText = promptText;
		}

		/// <summary>
		/// showIcon stays false here, so Execute hides the first icon.
		/// </summary>
		public ShowPromptCommand(string promptText)
		{
			this.promptText = promptText;
		}

		public override void Execute(TutorialManager manager)
		{
			this.manager = manager;

			manager.prompt.showButtonIcon();
			if (showIcon)
			{
				manager.prompt.showIcon1();
			}
			else
			{
				manager.prompt.hideIcon1();
			}
			manager.prompt.hideIcon2();
			manager.prompt.setText(promptText);
			manager.prompt.transitionOutOnDismiss = true;

			manager.prompt.OnTransitionInComplete += new Prompt.TransitionInComplete(HandleOnTransitionInComplete);
			manager.prompt.show();
		}

		void HandleOnTransitionInComplete ()
		{
			manager.prompt.OnTransitionInComplete -= new Prompt.TransitionInComplete(HandleOnTransitionInComplete);
			// The out handler is attached only after the in transition ends, so an earlier out
			// event does not finish the step. Removing a new delegate instance works because
			// delegates compare by target and method.
			manager.prompt.OnTransitionOutComplete += new Prompt.TransitionInComplete(HandleOnTransitionOutComplete);
		}

		void HandleOnTransitionOutComplete ()
		{
			manager.prompt.OnTransitionOutComplete -= new Prompt.TransitionInComplete(HandleOnTransitionOutComplete);

			manager = null;
			fireComplete();
		}
	}
}
