/*
 * Holds the product type set by its caller, shows the skip-quiz button only when ProductData says
 * that product's quiz was already taken, and forwards the type when the quiz starts.
 */
using UnityEngine;

namespace Trigger
{
	public class ScanProductPanel : MonoBehaviour
	{
														public ProductType ProductType { get { return _productType; } set { _productType = value; } }
	
		[SerializeField]				private QuizPanel		_quizPanel;
		[SerializeField]				private GameObject		_skipQuizBtnGo;
										private ProductType		_productType;

										                         
		public void Initialize()
		{
			_skipQuizBtnGo.SetActive(ProductData.HasQuizBeenTaken(_productType));
		}

		#region Button Events
		public void ButtonEvent_QuizPressed()
		{
			_quizPanel.UpdateQuizSections(_productType);
		}
		#endregion
	}
}
