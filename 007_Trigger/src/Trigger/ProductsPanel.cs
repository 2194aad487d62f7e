/*
 * Refreshes every product section's side badges through Product.Initialize, then scrolls the list
 * back to the top, so the panel reopens in a fresh state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Trigger
{
    public class ProductsPanel : MonoBehaviour
    {
        [SerializeField] private List<Product> _products;
        [SerializeField] private Utils.ScrollView _productScrollView;

        public void Initialize()
        {
            for (var i = 0; i < _products.Count; ++i)
            {
                _products[i].Initialize();
            }

            _productScrollView.ResetScrollerToTop();
        }
    }
}
