/*
 * Tutorial step that asks the player to tilt the phone toward one side and waits for it. Execute
 * shows the prompt. After the prompt's in transition, a 0.5 s delay starts the icon rocking, and a
 * further 1.5 s delay turns on polling. Update then dismisses once the saber position matches or
 * 10 s have passed since Execute. Completion fires only after the prompt's out transition, when
 * the icon rotation is reset.
 */
using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	class TiltPhoneCommand : TutorialCommandBase
	{
		private string promptText;
		private SABER_POSITION position;
		private TutorialManager manager;
		private bool checkTilt;
		private float startTime;

		public TiltPhoneCommand(string promptText, SABER_POSITION position)
		{
			this.promptText = promptText;
			this.position = position;
		}
		
		public override void Execute(TutorialManager manager)
		{
			this.manager = manager;
			manager.prompt.setText(promptText);

			manager.prompt.hideIcon1();
			manager.prompt.showIcon2();
			manager.prompt.hideButtonIcon(); 
			manager.prompt.transitionOutOnDismiss = false;

			manager.prompt.OnTransitionInComplete += new Prompt.TransitionInComplete(HandleOnTransitionInComplete);
			manager.prompt.show();
			startTime = Time.time;
		}

		void HandleOnTransitionInComplete ()
		{
			manager.prompt.OnTransitionInComplete -= new Prompt.TransitionInComplete(HandleOnTransitionInComplete);
			manager.OnDelayComplete += new TutorialManager.DelayCompleteDelegate(HandleOnDelayComplete);
			manager.DoDelay(0.5f);
		}

		public override void Update ()
		{
			if (checkTilt)
			{
				// The 10 s limit counts from Execute, so the in transition and both delays use
				// part of it.
				if (manager.gameManager.player.GetSaberPosition(18.0f) == position || ((Time.time - startTime) > 10.0f))
				{
					Dismiss();
				}
			}
		}

		void HandleOnDelayComplete ()
		{
			manager.OnDelayComplete -= new TutorialManager.DelayCompleteDelegate(HandleOnDelayComplete);

			Hashtable hash = new Hashtable();
			// LEFT rocks the icon to 45 degrees on z and RIGHT to -45, each loop taking 1.5 s
			// after a 0.2 s delay.
			hash.Add("z", position == SABER_POSITION.LEFT ? 45.0f : -45.0f);
			hash.Add("time", 1.5f);
			hash.Add("easeType", iTween.EaseType.easeOutCubic);
			hash.Add("delay", 0.2f);
			hash.Add("loopType", iTween.LoopType.loop);
			iTween.RotateTo(manager.prompt.icon2.gameObject, hash);

			manager.OnDelayComplete += new TutorialManager.DelayCompleteDelegate(HandleTiltCheckDelayComplete);
			manager.DoDelay(1.5f);
		}

		void HandleTiltCheckDelayComplete ()
		{
			manager.OnDelayComplete -= new TutorialManager.DelayCompleteDelegate(HandleTiltCheckDelayComplete);

			if (TutorialManager.isDebug)
			{
				Dismiss();
				return;
			}

			checkTilt = true;
		}

		public void Dismiss()
		{
			Debug.Log("TILT CHECK SETUP");
			manager.prompt.OnTransitionOutComplete += new Prompt.TransitionInComplete(HandleOnTransitionOutComplete);
				 // Clearing checkTilt stops Update from calling Dismiss again while the prompt
				 // hides.
				 checkTilt = false;
			iTween.Stop(manager.prompt.icon2.gameObject); 
			manager.prompt.hide();
		}

		void HandleOnTransitionOutComplete ()
		{
			Debug.Log("TILT CHECK TEAR DOWN");
			manager.prompt.OnTransitionOutComplete -= new Prompt.TransitionInComplete(HandleOnTransitionOutComplete);

			Debug.Log("Setting transform");
			manager.prompt.icon2.transform.rotation = Quaternion.Euler(Vector3.zero);
			manager = null;
			fireComplete();
		}
	}
}
