/*
 * Builds the quiz question list at service start by reading a JSON array from a TextAsset. A row
 * whose "quiz" field contains QUIZ QUESTION starts a new question, numbered from 1. Every other
 * row adds an answer and its score to the most recent question, plus a side when LIGHT, DARK or
 * NEUTRAL appears.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Trigger.Service
{
	public class QuizService : Service<QuizService>
	{
		public class QuizQuestion
		{
			public string					question;
			public int 						index;
			public List<Side>				sides		= new List<Side>();
			public List<string>				answers		= new List<string>();
			public List<int>				values		= new List<int>();
		}

		public enum Side
		{
			LIGHT,
			DARK,
			NEUTRAL
		}

		public List<QuizQuestion> Questions { get { return _questions; } }
		[SerializeField]	private TextAsset						_textAsset;

							private List<QuizQuestion>				_questions = new List<QuizQuestion>();
		
			#region BaseMethods		
		protected override void InitService()
		{
			LoadJson ();
		}
		#endregion
		
			#region PriveMethods
		private void LoadJson()
		{
			JsonData items = JsonMapper.ToObject (_textAsset.text);
			QuizQuestion quizQuestion = null;
			int index = 0;

			for (int i = 0; i < items.Count; ++i) 
			{
				string quizTitle		= items[i]["quiz"].ToString();
				string quizQuestionLine = items[i]["questionanswer"].ToString();
				// Rows without a "values" key score -2.
				int value				= -2;

				if (items[i].Keys.Contains("values"))
				{
					value = int.Parse(items[i]["values"].ToString());
				}

				if (quizTitle.Contains ("QUIZ QUESTION")) 
				{
					quizQuestion = new QuizQuestion();
					quizQuestion.question = quizQuestionLine;

					index++;
					quizQuestion.index = index;

					_questions.Add (quizQuestion);
				}
				else
				{
					// LIGHT is tested first, so a title containing both LIGHT and DARK counts as
					// light.
					if (quizTitle.Contains("LIGHT"))
					{
						quizQuestion.sides.Add(Side.LIGHT);
					}
					else if (quizTitle.Contains("DARK"))
					{
						quizQuestion.sides.Add(Side.DARK);
					}
					else if (quizTitle.Contains("NEUTRAL"))
					{
						quizQuestion.sides.Add(Side.NEUTRAL);
					}

					quizQuestion.answers.Add(quizQuestionLine);
					quizQuestion.values.Add(value);
				}
			}
		}
		#endregion
		
			#region EventListeners
						
		#endregion
	}
}       
