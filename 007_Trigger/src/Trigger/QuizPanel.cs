/*
 * Fills its question sections with a shuffled draw from QuizService's question list, advances a
 * carousel after each answer, and raises the static OnFinalQuestionAnswered event once no further
 * page fits under MaxQuestions. An answer press plays a sound and starts a short delay coroutine,
 * and a flag blocks further presses until that coroutine finishes. GrabFinalValue totals the
 * chosen answer values across every section.
 */
using Trigger.Service;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Trigger
{
	public class QuizPanel : MonoBehaviour
	{
		public delegate void OnFinalQuestionAnsweredEvent();

		public static OnFinalQuestionAnsweredEvent OnFinalQuestionAnswered;

		public ProductType ProductType { get { return _productType; } }
		/// <summary>
		/// Recomputed on each read; every section needs a selected answer for its AnswerValue to
		/// resolve.
		/// </summary>
		public int GrabFinalValue
		{
			get
			{
				int value  = 0;

				for (int i = 0; i < _quizSections.Count; i++)
				{
					value += _quizSections[i].AnswerValue;
				}

				return value;
			}
		}

		[SerializeField]	private QuizCarousel			 	_carousel;
		[SerializeField]	private List<QuizPanelSection> 		_quizSections;

							private ProductType					_productType;
							private const int					MaxQuestions	= 5;
		public List<QuizPanelSection> QuizSections { get { return _quizSections; } }
		private bool _isCoroutineFinished = true;
			#region BaseMethods
		
		#endregion

		#region PublicMethods
		public void UpdateQuizSections(ProductType type)
		{
			// Question i goes to section i, so the service must hold at least as many questions as
			// there are sections.
			List<QuizService.QuizQuestion> questionList = Service<QuizService>.I.Questions.ToList();

			//Randomize question list
			questionList.Shuffle();

			for (int i = 0; i < _quizSections.Count; i++)
			{
				_quizSections[i].Set(questionList[i]);
			}

			_carousel.SetPageCount(1);
			_carousel.SetPage(1, false);
			
			_productType = type;
		}

		public void ButtonEvent_Answered()
		{
			// Presses during a carousel transition or while the delay is pending are dropped, so
			// one answer advances only one step.
			if (_carousel.IsTransitioning || !_isCoroutineFinished)
			{
				return;
			}

			(Service<AudioService>.I as Service.ExploreTheForceAudioService.ExploreTheForceAudioService).PlayAnswerEntryClip();
			StartCoroutine(DelayNextPage());
			_isCoroutineFinished = false;
		}
			#endregion
		
			#region PriveMethods
		private IEnumerator DelayNextPage()
		{
			yield return new WaitForSeconds(0.25f);

			// From page 1, 1 + 2 = 3 fits under 5 and the carousel moves on; once CurrentPage + 2
			// exceeds 5, the final event fires instead.
			if (_carousel.CurrentPage + 2 <= MaxQuestions)
			{
				_carousel.SetPageCount(_carousel.CurrentPage + 2);
				_carousel.SetPage(_carousel.CurrentPage + 2, true);
			}
			else
			{
				if (OnFinalQuestionAnswered != null)
					OnFinalQuestionAnswered();
			}
			_isCoroutineFinished = true;
		}
			#endregion
		
			#region EventListeners
			
		#endregion
	}
}
