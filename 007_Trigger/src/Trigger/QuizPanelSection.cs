/*
 * Shows one question with its three answers in random button order, tracks which button the user
 * picked and reports that answer's score through AnswerValue. Set rebuilds the text, the click
 * handlers and the score list so that _values[i] holds the score of the answer shown on button i.
 * Clicks only change the selection and its highlight.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Trigger.Service;
using Trigger.Utils;

namespace Trigger
{
	public class QuizPanelSection : MonoBehaviour
	{
        public int AnswerValue { get { return _values[_answerIndex]; } }
		public QuizService.QuizQuestion Question { get { return _quizQuestion; } }


		[SerializeField]	private Text				 	_questionText;
		[SerializeField]	private QuizCarousel 			_quizCarousel;
		[SerializeField]	private List<Transform> 		_buttons = new List<Transform>();

							private List<int>				_values	= new List<int>();
							private QuizService.QuizQuestion	_quizQuestion;
							private int						_answerIndex = -1;
		
			#region BaseMethods		
		
		#endregion

		#region PublicMethods
		public void Set(QuizService.QuizQuestion quizQuestion)
		{
			_quizQuestion = quizQuestion;
			_questionText.text = quizQuestion.question;

			List<int> shuffledAnswers = new List<int>{0,1,2};
			shuffledAnswers.Shuffle();

			for (int i = 0; i < _buttons.Count; i++)
			{
				// Example: a shuffle of {2, 0, 1} puts answers[2] on button 0 and values[2] into
				// _values[0]; this relies on there being no more than three buttons.
				_buttons[i].GetComponentInChildren<Text>().text = quizQuestion.answers[shuffledAnswers[i]];

				// The for-loop variable is shared by every lambda, so without this copy each
				// listener would receive the final loop value.
				int index = i;
				Button button = _buttons[i].GetComponent<Button>();
				// Clearing first keeps repeated Set calls from stacking handlers on the same
				// button.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => ButtonEvent_ButtonClicked(index));
			}

			_values.Clear();
			_values.Add(quizQuestion.values[shuffledAnswers[0]]);
			_values.Add(quizQuestion.values[shuffledAnswers[1]]);
			_values.Add(quizQuestion.values[shuffledAnswers[2]]);

			UpdateButtons(-1);

		}
		#endregion
		
			#region PriveMethods
		private void UpdateButtons(int index)
		{
			for (int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].FindChild("image-normal").gameObject.SetActive((i != index));
				_buttons[i].FindChild("image-selected").gameObject.SetActive((i == index));
				
				_buttons[i].GetComponentInChildren<Text>().color = (i != index) ? Color.white : Color.red;
			}
		}
		#endregion
		
			#region EventListeners
		private void ButtonEvent_ButtonClicked(int index)
		{
			if (_quizCarousel.IsTransitioning)
			{
				return;
			}

			_answerIndex = index;
			UpdateButtons(index);
		}
			#endregion
	}
}
