/*
 * Shows the light or dark reveal for a product, either from a quiz that has just finished or from
 * the side saved earlier, then captures a final image. Initialize scores the quiz, saves the
 * chosen side through ProductData and logs each answer, while InitializeBySkippedQuiz only
 * restores the saved side. InitializeTextures must follow one of them, since it reads the side
 * saved for _currentProductType, places the photo, shows extra objects for the capture and hides
 * them again once the picture service returns the texture.
 */
using Trigger.Native;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Trigger
{
	public class RevealPanel : MonoBehaviour
	{
		public delegate void OnSaveScreenShotEvent();

		public static OnSaveScreenShotEvent		OnSaveScreenShot;

		[SerializeField]				private List<GameObject>	_lightSideGo;
        [SerializeField]				private List<GameObject>	_darkSideGo;
		[SerializeField]				private RawImage			_lightViewPhoto;
        [SerializeField]				private RawImage			_darkViewPhoto;
        [SerializeField]				private List<GameObject>	_disableGos;
        [SerializeField]				private RawImage			_finalImageView;
		[SerializeField]				private QuizPanel			_quizPanel;

										private ProductType			_currentProductType;
								
		private void EnableLightSide(bool enable)
		{
			for (int i = 0; i < _lightSideGo.Count; i++)
			{
				_lightSideGo[i].SetActive(enable);
			}
		}
		
		private void EnableDarkSide(bool enable)
		{
			for (int i = 0; i < _darkSideGo.Count; i++)
			{
				_darkSideGo[i].SetActive(enable);
			}
		}

		public void Initialize()
		{
			ProductData.SetQuizBeenTaken(_quizPanel.ProductType);

			// Totals are signed: for example, answer values 1, 1 and -1 sum to 1 and pick light,
			// while an exact 0 goes to the random branch.
			if (_quizPanel.GrabFinalValue > 0)
			{
				ProductData.SetSideChosenForSection(_quizPanel.ProductType, QuizService.Side.LIGHT);
				ProductData.SetLastSideChosenForSection(_quizPanel.ProductType, QuizService.Side.LIGHT);
				EnableLightSide(true);
				EnableDarkSide(false);
			}
			else if (_quizPanel.GrabFinalValue < 0)
			{
				ProductData.SetSideChosenForSection(_quizPanel.ProductType, QuizService.Side.DARK);
				ProductData.SetLastSideChosenForSection(_quizPanel.ProductType, QuizService.Side.DARK);
				EnableLightSide(false);
				EnableDarkSide(true);
			}
			else
			{
				// Only values strictly above 0.5 pick light, so an exact 0.5 goes to dark.
				float rand = Random.Range(0f, 1f);
				if (rand > 0.5f)
				{
					ProductData.SetSideChosenForSection(_quizPanel.ProductType, QuizService.Side.LIGHT);
					ProductData.SetLastSideChosenForSection(_quizPanel.ProductType, QuizService.Side.LIGHT);
					EnableLightSide(true);
					EnableDarkSide(false);
				}
				else
				{
					ProductData.SetSideChosenForSection(_quizPanel.ProductType, QuizService.Side.DARK);
					ProductData.SetLastSideChosenForSection(_quizPanel.ProductType, QuizService.Side.DARK);
					EnableLightSide(false);
					EnableDarkSide(true);
				}
			}

			_currentProductType = _quizPanel.ProductType;

			//"Q9_Light" | "Q1_Dark" | Etc..
			for (int i = 0; i < _quizPanel.QuizSections.Count; i++)
			{
				int value = _quizPanel.QuizSections[i].AnswerValue;

				string quizAnswerResult = string.Empty;
				// Each section logs two events: its result in upper case, such as DARK, and its
				// question index joined to the mixed-case label.
				if (value > 0)
				{
					quizAnswerResult = "Light";
				}
				else if (value < 0)
				{
					quizAnswerResult = "Dark";
				}
				else
				{
					quizAnswerResult = "Neutral";
				}

				SceneLauncher.CyteraEvent("Quiz_Result", quizAnswerResult.ToUpper());
				SceneLauncher.CyteraEvent("Quiz_Answers", "Q" + _quizPanel.QuizSections[i].Question.index + "_" + quizAnswerResult);
			}
		}

		public void InitializeBySkippedQuiz(ProductType type)
		{
			// If neither side was saved for this product, both groups stay hidden.
			bool isLightSide = ProductData.IsLastSideChosenForSection(type, QuizService.Side.LIGHT);
			bool isDarkSide = ProductData.IsLastSideChosenForSection(type, QuizService.Side.DARK);
			
			EnableLightSide(isLightSide);
			EnableDarkSide(isDarkSide);
			
			_currentProductType = type;
		}

		public void InitializeTextures(Texture2D viewPhoto)
		{
			bool isLightSide = ProductData.IsLastSideChosenForSection(_currentProductType, QuizService.Side.LIGHT);
			bool isDarkSide = ProductData.IsLastSideChosenForSection(_currentProductType, QuizService.Side.DARK);

			if (isLightSide)
			{
				_lightViewPhoto.texture = viewPhoto;
			}
			else if (isDarkSide)
			{
				_darkViewPhoto.texture = viewPhoto;
			}

			EnableObjects(true);

			// Any state other than a saved light side, including no saved side at all, gets the
			// dark reveal sound.
			TakePhoto(isLightSide ? QuizService.Side.LIGHT : QuizService.Side.DARK);
		}

		private void TakePhoto(QuizService.Side side)
		{
			// The callback hides the capture-only objects again before showing the result, so they
			// are visible only while the photo is taken.
			Service<ExploreTheForcePictureService>.I.TakePhoto((texture) =>
			{
				EnableObjects(false);
				_finalImageView.texture = texture;

				if (side == QuizService.Side.LIGHT)
				{
					(Service<AudioService>.I as Service.ExploreTheForceAudioService.ExploreTheForceAudioService).PlayRevealLightside();
				}
				else if (side == QuizService.Side.DARK)
				{
					(Service<AudioService>.I as Service.ExploreTheForceAudioService.ExploreTheForceAudioService).PlayRevealDarkside();
				}
			});
		}

		private void EnableObjects(bool enable)
		{
			for (int i = 0; i < _disableGos.Count; i++)
			{
				_disableGos[i].SetActive(enable);
			}
		}

		#region ButtonEvents
		
        public void ButtoEvent_SavePhoto()
        {
            // The asset is stored before the event fires so listeners can read it; a texture that
            // is not a Texture2D is stored as null.
            Service<ExploreTheForcePictureService>.I.MediaScreenShotAsset = _finalImageView.texture as Texture2D;

			if (OnSaveScreenShot != null)
				OnSaveScreenShot();
        }
		#endregion
	}
}
