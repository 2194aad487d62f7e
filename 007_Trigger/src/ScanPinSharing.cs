/*
 * Shows one faction name and steps through a list of character names with left and right arrows
 * that wrap at both ends. AddData adds a name, shows both arrows once there are two or more names,
 * and replaces the faction text with the latest faction. Disabling the object empties the list and
 * returns to the first name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScanPinSharing : MonoBehaviour
{
    [SerializeField]
    Text characterText;
    [SerializeField]
    Text factionText;
    [SerializeField]
    GameObject leftArrowGo;
    [SerializeField]
    GameObject rightArrowGo;

    int index;
    List<string> characterNames = new List<string>();

    void OnDisable()
    {
        index = 0;
        characterNames.Clear();
    }

    public void AddData(string characterName, string factionName)
    {
        characterNames.Add(characterName);
        leftArrowGo.SetActive(characterNames.Count > 1);
        rightArrowGo.SetActive(characterNames.Count > 1);

        factionText.text = factionName;
        // The index does not move when a name is added, so a newly added name only appears when
        // the arrows reach it.
        characterText.text = characterNames[index];
    }

    public void ButtonEvent_LeftArrow()
    {
        index--;
        if (index < 0)
        {
            index = characterNames.Count - 1;
        }
        characterText.text = characterNames[index];
    }

    public void ButtonEvent_RightArrow()
    {
        index++;
        if (index > characterNames.Count - 1)
        {
            index = 0;
        }
        characterText.text = characterNames[index];
    }
}
