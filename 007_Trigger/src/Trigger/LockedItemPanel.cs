/*
 * Fills a panel describing a locked character: localized character and faction names, the matching
 * faction label, and one or several poster sprites. UpdateData first hides every poster root and
 * slot. It then shows either the single-poster layout or the multi-poster layout, depending on how
 * many target names it receives, and sizes each image from its sprite's rect. Every sprite shown
 * is registered with the ResourceUnloader so it can be released later. The scan button stores the
 * last character name in TriggerData.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Trigger
{
    public class LockedItemPanel : MonoBehaviour
    {
        [SerializeField]
        private Text characterText;

        [SerializeField]
        private Text factionText;

        [SerializeField]
        private List<GameObject> labels;

        [SerializeField]
        private List<Image> _multiPosterImages;

        [SerializeField]
        private Image _singlePosterImage;

        [SerializeField]
        private GameObject _singlePosterRoot;

        [SerializeField]
        private GameObject _multiPosterRoot;

        [SerializeField]
        private ResourceUnloader _resourceUnloader;

        private string _characterName = string.Empty;

        private const float MultiHeightForTwo = 40.0f;
        private const float MultiHeightForThree = 100.0f;

        public void UpdateData(string characterName, string factionName, List<string> posterTargetNames)
        {
            _characterName = characterName;
            // Spaces become underscores to build the string key, so a name "Some Name" looks up
            // "Some_Name_CHARACTER".
            characterText.text = Trigger.Service.StringService.I.Get(characterName.Replace(' ', '_') + "_CHARACTER");
            factionText.text = Trigger.Service.StringService.I.Get("FACTION_" + factionName.Replace(' ', '_'));
        
            for (int i = 0; i < labels.Count; ++i)
            {
                // Labels are matched by index to TriggerData.FactionNames, so only labels whose
                // faction equals factionName stay active, and labels must not outnumber
                // FactionNames.
                labels[i].SetActive(TriggerData.FactionNames[i] == factionName);
            }

            // Everything is hidden first, so a panel reused with fewer posters keeps no images
            // from an earlier call.
            _singlePosterRoot.SetActive(false);
            _multiPosterRoot.SetActive(false);
            _singlePosterImage.transform.parent.gameObject.SetActive(false);
            for (int i = 0; i < _multiPosterImages.Count; ++i)
            {
                _multiPosterImages[i].transform.parent.gameObject.SetActive(false);
            }

            // Exactly one name picks the single layout. Zero, two or more go to the multi layout,
            // where zero shows only the empty root raised by 40.
            if (posterTargetNames.Count == 1)
            {
                _singlePosterRoot.SetActive(true);
                var sprite = Service.AssetLoader_Images.I.GetUnscannablePosterSpriteByName(posterTargetNames[0]);

                // With a null sprite the slot's parent stays hidden and nothing is registered for
                // unloading.
                if (sprite != null)
                {
                    _singlePosterImage.transform.parent.gameObject.SetActive(true);

                    _singlePosterImage.overrideSprite = sprite;
                    var rt = _singlePosterImage.GetComponent<RectTransform>();
                    // These three targets keep the sprite's native size. Every other single poster
                    // is enlarged by 1.16, so a 200 x 300 sprite becomes 232 x 348.
                    if (posterTargetNames[0] == "REYV2_TARGET" ||
                        posterTargetNames[0] == "FINN_TARGET" ||
                        posterTargetNames[0] == "ROSE_TARGET")
                    {
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.rect.width);
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.rect.height);
                    }
                    else
                    {
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.rect.width * 1.16f);
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.rect.height * 1.16f);
                    }
                    _resourceUnloader.AddAsset(sprite);
                }
            }
            else
            {
                _multiPosterRoot.SetActive(true);
                // The child named root ends up 100 units higher for three or more posters and 40
                // for two or fewer; the zero reset is always overwritten.
                _multiPosterRoot.transform.FindChild("root").localPosition = Vector3.zero;
                if(posterTargetNames.Count > 2)
                {
                    _multiPosterRoot.transform.FindChild("root").localPosition = Vector3.up * MultiHeightForThree;
                }
                else
                {
                    _multiPosterRoot.transform.FindChild("root").localPosition = Vector3.up * MultiHeightForTwo;
                }
                for (int i = 0; i < posterTargetNames.Count; ++i)
                {
                    var sprite = Service.AssetLoader_Images.I.GetUnscannablePosterSpriteByName(posterTargetNames[i]);

                    if (sprite != null)
                    {
                        // Index i addresses _multiPosterImages directly, so there must be at least
                        // as many image slots as target names.
                        _multiPosterImages[i].transform.parent.gameObject.SetActive(true);

                        _multiPosterImages[i].overrideSprite = sprite;
                        var rt = _multiPosterImages[i].GetComponent<RectTransform>();
                        // The first poster is drawn larger than the rest: a sprite 250 wide
                        // becomes 200 at index 0 and about 134 at any other index.
                        if(i == 0)
                        {
                            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.rect.width / 1.25f);
                            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.rect.height / 1.25f);
                        }
                        else
                        {
                            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.rect.width / 1.86f);
                            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.rect.height / 1.86f);
                        }
                        _resourceUnloader.AddAsset(sprite);
                    }
                }
            }
        }

        public void ButtonEvent_ScanPressed()
        {
            TriggerData.CurrentCharacterSelected = _characterName;
        }
    }
}
