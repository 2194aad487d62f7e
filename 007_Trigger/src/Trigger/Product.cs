/*
 * Drives one product section: its item buttons and its light and dark side badges. Start pairs
 * each button with the item at the same index in ProductData's list for this section's type, then
 * Initialize shows each side's badge or its "Off" cover from the saved side choices. Presses are
 * broadcast through static delegates, so a listener such as ProductViewPanel subscribes once and
 * hears every section without a reference to any instance.
 */
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class Product : MonoBehaviour
    {
        public delegate void OnViewPanelEvent(ProductItem item, ProductType type);

        public delegate void OnDisplayViewPanelEvent();

        public delegate void OnExclusivePanelEvent(ProductType type, QuizService.Side side);

        /// <summary>
        /// Static, so one subscriber list is shared by all Product instances.
        /// </summary>
        public static OnViewPanelEvent OnViewPanel;

        public static OnDisplayViewPanelEvent OnDisplayViewPanel;

        public static OnExclusivePanelEvent OnExclusivePanel;

        [SerializeField] private ProductType _productType;
        [SerializeField] private List<GameObject> _products;
        [SerializeField] private Transform _lightSideTrans;
        [SerializeField] private Transform _darkSideTrans;

        private void Start()
        {
            var productList = ProductData.GetItemsByProduct(_productType);
            for (var i = 0; i < _products.Count; ++i)
            {
                // Needs ProductData's list to hold at least as many items as there are buttons.
                // The item is copied into a local declared inside the loop, so each listener
                // captures its own item rather than a shared loop variable.
                var item = productList[i];
                var button = _products[i].GetComponent<Button>();

                button.onClick.AddListener(() => ButtonEvent_ProductPressed(item));
            }

            // Runs after the listeners are wired; ProductsPanel calls Initialize again later to
            // refresh the badges.
            Initialize();
        }

        public void Initialize()
        {
            // "Off" is active while the side is not chosen and "button-anim" only once it is, so
            // exactly one of the two shows.
            _lightSideTrans.FindChild("Off").gameObject
                .SetActive(!ProductData.IsSideChosenForSection(_productType, QuizService.Side.LIGHT));
            var exclusiveButton = _lightSideTrans.FindChild("button-anim").gameObject;
            exclusiveButton.SetActive(ProductData.IsSideChosenForSection(_productType, QuizService.Side.LIGHT));
            // A chosen side pulses at a quarter of normal animator speed.
            if (ProductData.IsSideChosenForSection(_productType, QuizService.Side.LIGHT))
            {
                var anim = _lightSideTrans.GetComponent<Animator>();
                anim.SetTrigger("pulse");
                anim.speed = 0.25f;

                var exclusiveButtonComp = exclusiveButton.GetComponent<Button>();
                // Cleared first because Initialize can run many times; without this each call
                // would add another listener and one click would raise OnExclusivePanel
                // repeatedly.
                exclusiveButtonComp.onClick.RemoveAllListeners();
                exclusiveButtonComp.onClick.AddListener(() =>
                {
                    OnExclusivePanel(_productType, QuizService.Side.LIGHT);
                });
            }

            // The same steps, repeated for the dark side.
            _darkSideTrans.FindChild("Off").gameObject
                .SetActive(!ProductData.IsSideChosenForSection(_productType, QuizService.Side.DARK));
            exclusiveButton = _darkSideTrans.FindChild("button-anim").gameObject;
            exclusiveButton.SetActive(ProductData.IsSideChosenForSection(_productType, QuizService.Side.DARK));
            if (ProductData.IsSideChosenForSection(_productType, QuizService.Side.DARK))
            {
                var anim = _darkSideTrans.GetComponent<Animator>();
                anim.SetTrigger("pulse");
                anim.speed = 0.25f;

                var exclusiveButtonComp = exclusiveButton.GetComponent<Button>();
                exclusiveButtonComp.onClick.RemoveAllListeners();
                exclusiveButtonComp.onClick.AddListener(() =>
                {
                    OnExclusivePanel(_productType, QuizService.Side.DARK);
                });
            }
        }

        private void ButtonEvent_ProductPressed(ProductItem item)
        {
            // Both delegates are null-checked, so a press with no subscribers does nothing; the
            // item and type are sent before the display signal.
            if (OnViewPanel != null) OnViewPanel(item, _productType);
            if (OnDisplayViewPanel != null) OnDisplayViewPanel();
        }
    }
}
