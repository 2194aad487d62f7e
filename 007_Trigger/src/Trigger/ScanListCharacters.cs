/*
 * Pages through factions one slide page at a time, updating the wave and faction headers, the
 * matching label and that faction's character section. characterSections, factionColors and
 * TriggerData.FactionNames are matched by index. Slide pages count from 1, while currentFactionIdx
 * counts from 0.
 */
using System.Collections.Generic;
using Trigger;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class ScanListCharacters : MonoBehaviour
    {
        [SerializeField]
        List<CharacterSection> characterSections;
        [SerializeField]
        Text factionHeader;
        [SerializeField]
        Text waveHeader;

        [SerializeField]
        List<GameObject> labels;

        [SerializeField]
        Color normalLockedColor;

        [SerializeField]
        List<Color> factionColors;
        [SerializeField]
        SlideMenu slideMenu;

        bool prevTransitioning;

        int currentFactionIdx;

        void Start()
        {
            UpdateCharacterData();
            // Start fills every section once with its own faction's name and color. Later updates
            // touch only the visible section.
            for (int i = 0; i < characterSections.Count; i++)
            {
                characterSections[i].UpdateCharacterData(TriggerData.FactionNames[i], factionColors[i], normalLockedColor);
            }
        }

        void OnEnable()
        {
            currentFactionIdx = 0;
            UpdateCharacterData();
        }

        void Update()
        {
            // Resyncs only on the frame a slide transition ends (transitioning last frame, not
            // now), so swiping the slide menu also updates the headers.
            if (prevTransitioning && slideMenu.IsTransitioning == false)
            {
                currentFactionIdx = slideMenu.CurrentPage - 1;
                UpdateCharacterData();
            }
            prevTransitioning = slideMenu.IsTransitioning;
        }

        public void OnLeftArrowPressed()
        {
            // The arrows clamp at the first and last faction instead of wrapping.
            currentFactionIdx--;
            if (currentFactionIdx < 0)
            {
                currentFactionIdx = 0;
            }

            slideMenu.UpdatePage(currentFactionIdx + 1);
            UpdateCharacterData();
        }
        public void OnRightArrowPressed()
        {
            currentFactionIdx++;
            if (currentFactionIdx > characterSections.Count - 1)
            {
                currentFactionIdx = characterSections.Count - 1;
            }

            slideMenu.UpdatePage(currentFactionIdx + 1);
            UpdateCharacterData();
        }

        void UpdateCharacterData()
        {
            // The wave number is the one-based page, e.g. index 2 shows "WAVE 3".
            waveHeader.text = "WAVE " + (currentFactionIdx + 1).ToString();
            factionHeader.text = TriggerData.FactionNames[currentFactionIdx];
            for (int i = 0; i < labels.Count; i++)
            {
                labels[i].SetActive(i == currentFactionIdx);
            }

            characterSections[currentFactionIdx].UpdateCharacterData(factionHeader.text, factionColors[currentFactionIdx], normalLockedColor);
        }
    }
}
