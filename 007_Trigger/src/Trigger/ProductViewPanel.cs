/*
 * Large single-product view that listens to Product.OnViewPanel while enabled. On each press it
 * shows the logo whose list index equals the product type's numeric value, loads the item's sprite
 * from ProductData, sizes the image to the sprite's pixel size times a scale factor and raises it
 * by a height chosen by type and item, then sends a Product_LargeImage event carrying the item's
 * name through SceneLauncher.CyteraEvent.
 */
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class ProductViewPanel : MonoBehaviour
    {
        [SerializeField] private Image _productImage;
        [SerializeField] private List<GameObject> _logos;

        /// <summary>
        /// Scale factors for the product sprite, and the heights the product image is raised by.
        /// </summary>
        private const float GoGurtHeight32 = 175f;
        private const float GoGurtBigHeight = 80f;
        private const float GoGurtHeight = 52f;
        private const float ChexmixHeight = 192f;
        private const float CerealHeight = 185f;
        private const float ScaleFactor = 1.25f;
        private const float GogurtScaleFactor = 2f;

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable means a hidden panel gets no
        /// presses and repeated enables never stack duplicate handlers.
        /// </summary>
        private void OnEnable()
        {
            Product.OnViewPanel += OnViewPanel;
        }

        private void OnDisable()
        {
            Product.OnViewPanel -= OnViewPanel;
        }

        private void OnViewPanel(ProductItem item, ProductType type)
        {
            for (var i = 0; i < _logos.Count; ++i)
            {
                // Logo order must follow ProductType's numeric order; a type whose value is past
                // the end of the list shows no logo.
                _logos[i].SetActive((int) type == i);
            }

            // The sizing below reads this sprite, so a null result from ProductData throws there.
            _productImage.sprite = ProductData.GetSpriteByProduct(item, type);
            if (type == ProductType.GOGURT)
            {
                // GOGURT_10 is doubled, e.g. a 100x200 sprite becomes 200x400; other GOGURT items
                // use 1.25 and become 125x250.
                if (item == ProductItem.GOGURT_10)
                {
                    _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _productImage.sprite.rect.width * GogurtScaleFactor);
                    _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _productImage.sprite.rect.height * GogurtScaleFactor);
                }
                else
                {
                    _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _productImage.sprite.rect.width * ScaleFactor);
                    _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _productImage.sprite.rect.height * ScaleFactor);
                }

                // Relies on ProductItem's declared order: GOGURT items after GOGURT_03 rise 80
                // units, GOGURT_10 rises 175, and GOGURT_03 or earlier rise 52.
                if (item > ProductItem.GOGURT_03)
                    if (item == ProductItem.GOGURT_10)
                        _productImage.transform.localPosition = Vector3.up * GoGurtHeight32;
                    else
                        _productImage.transform.localPosition = Vector3.up * GoGurtBigHeight;
                else
                    _productImage.transform.localPosition = Vector3.up * GoGurtHeight;
            }
            else if (type == ProductType.CEREAL)
            {
                _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _productImage.sprite.rect.width * ScaleFactor);
                _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _productImage.sprite.rect.height * ScaleFactor);
                _productImage.transform.localPosition = Vector3.up * CerealHeight;
            }
            else
            {
                // Any type other than GOGURT or CEREAL, not only CHEX_MIX, lands in this branch.
                _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _productImage.sprite.rect.width * ScaleFactor);
                _productImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _productImage.sprite.rect.height * ScaleFactor);
                _productImage.transform.localPosition = Vector3.up * ChexmixHeight;
            }

            SceneLauncher.CyteraEvent("Product_LargeImage", ProductData.GetNameOfItem(item));
        }
    }
}
