/*
 * Rebuilds the collectible sections each time the panel is enabled. The scroll view is reset, the
 * grid layout is initialized, and pins from three faction lists are gathered into one list. Each
 * section is emptied and hidden, then filled from that list, and each pin a section takes is
 * removed from the list so later sections cannot take it. After the exclusive section is set up,
 * OnDelayUpdate waits half a second before starting every section's sprite loads, then waits one
 * more frame before updating the grid groups.
 */
using System.Collections.Generic;
using System.Linq;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    // <summary>
    // This class manages the three different views of the game.
    // And handles when to look for NEW updates to the unlocked list.
    // </summary>
    public class CollectiblesPanel : MonoBehaviour
    {
        [SerializeField]
        List<CollectibleSection> collectibleSections;

        [SerializeField]
        ExclusiveSection _exclusiveSection;

        [SerializeField]
        MulitpleGridLayout multiGroupLayout;

        [SerializeField]
        CollectibleItemPanel _collectibleItemPanel;

        [SerializeField]
        ScrollView _scrollView;

        int currentPage = 0;

        bool prevTransitioning;

        void OnEnable()
        {
            _scrollView.ResetScrollerToTop();
            multiGroupLayout.Initialize();
            UpdateCollectibleSections();
        }

        // Create the different views of collectables
        void UpdateCollectibleSections()
        {
            // Needs at least three faction names. Union also drops any entry that appears in more
            // than one list.
            List<CollectibleData.CollectibleItem> carouselItems = CollectibleData.Pins[TriggerData.FactionNames[0]];
            carouselItems = carouselItems.Union(CollectibleData.Pins[TriggerData.FactionNames[1]]).ToList();
            carouselItems = carouselItems.Union(CollectibleData.Pins[TriggerData.FactionNames[2]]).ToList();

            // Clear out all collections and repopulate it with latest data
            for (int j = 0; j < collectibleSections.Count; j++)
            {
                CollectibleSection section = collectibleSections[j];
                section.RemoveAllCollectibles();
                // Every section starts hidden and is shown only when it receives a pin, or by the
                // AVAILABLE rule below.
                section.gameObject.SetActive(false);

                if (section.CType == CollectibleSection.CollectibleType.UNLOCKED)
                {
                    // The hidden bonus pins go at the end of the unlocked section
                    List<CollectibleData.CollectibleItem> hiddenCarouselItems = CollectibleData.Pins["HIDDEN_BONUS_PINS"];
                    // Walks the hidden list from last to first and adds only unlocked pins, so the
                    // last unlocked hidden pin is added first.
                    for (int i = hiddenCarouselItems.Count - 1; i >= 0; i--)
                    {
                        if (hiddenCarouselItems[i].isUnlocked)
                        {
                            section.AddCollectible(hiddenCarouselItems[i]);
                            section.gameObject.SetActive(true);
                        }
                    }
                }

                // Iterates backwards because claimed items are removed during the loop. Removing
                // index i does not shift the lower indices still to be visited. It also means
                // sections earlier in collectibleSections take items before later ones.
                for (int i = carouselItems.Count - 1; i >= 0; i--)
                {
                    CollectibleData.CollectibleItem carouselItem = carouselItems[i];

                    if (section.CType == CollectibleSection.CollectibleType.AVAILABLE)
                    {
                        // Only show available collectables
                        if (!carouselItem.isUnlocked && carouselItem.targets.ContainsKey(TriggerData.GetCurrentDayIdx()))
                        {
                            // An item qualifies as soon as one of today's targets reports its
                            // character as available; the break stops it from being added twice.
                            for (int n = 0; n < carouselItem.targets[TriggerData.GetCurrentDayIdx()].Count; n++)
                            {
                                if (CollectibleData.IsCharacterAvailable(TriggerData.GetCurrentDayIdx(), carouselItem.targets[TriggerData.GetCurrentDayIdx()][n], carouselItem.characterName))
                                {
                                    section.AddCollectible(carouselItem);
                                    carouselItems.Remove(carouselItem);
                                    section.gameObject.SetActive(true);
                                    break;
                                }
                            }
                        }
                    }
                    else if (section.CType == CollectibleSection.CollectibleType.UNLOCKED)
                    {
                        // Only show Unlocked collectables
                        if (carouselItem.isUnlocked)
                        {
                            section.AddCollectible(carouselItem);
                            // Removing the item keeps it out of the sections that follow.
                            carouselItems.Remove(carouselItem);
                            section.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // Only show locked collectables
                        if (!carouselItem.isUnlocked && carouselItem.factionName != "HIDDEN_BONUS_PINS")
                        {
                            section.AddCollectible(carouselItem);
                            carouselItems.Remove(carouselItem);
                            section.gameObject.SetActive(true);
                        }
                    }
                }

                // Keeps the AVAILABLE section visible even when it is empty, as long as not every
                // pin is unlocked. RemoveAllCollectibles left its empty message on.
                if (section.CType == CollectibleSection.CollectibleType.AVAILABLE && TriggerData.PinUnlockCount < CollectibleData.MaxCollectibles)
                {
                    section.gameObject.SetActive(true);
                }

            }

            // Build out the Exclusives panel
            _exclusiveSection.Init();

            // Sprite loading is deferred, so the pins first appear as disabled, transparent
            // placeholders.
            StartCoroutine(OnDelayUpdate());
        }

        System.Collections.IEnumerator OnDelayUpdate()
        {
            // this dely is to prevent lag on transitions

            yield return new WaitForSeconds(0.5f);

            for (int j = 0; j < collectibleSections.Count; j++)
            {
                CollectibleSection section = collectibleSections[j];
                // InitLoad returns at once for sections that received no pins.
                section.InitLoad();
            }

            yield return null;

            // Runs a frame after the loads begin, once the filled sections are in place.
            multiGroupLayout.UpdateGroups();
        }

    }
}
