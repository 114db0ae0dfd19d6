/*
 * Shows the panel for a passed collection mission, with the money reward of the mission's selected
 * difficulty. Clicking OK pays that reward, then closes this panel and the results menu.
 */
using UnityEngine;
using TMPro;

public class CollectionPassedMenu : MonoBehaviour
{
    public GameObject PassedUI;
    private CollectionMission _Mission;

    public void Show(CollectionMission mission)
    {
        _Mission = mission;
        PassedUI.SetActive(true);
        PassedUI.FindChild("Panel").FindChild("RewardText").GetComponent<TMP_Text>().text = "MONEY: $" + _Mission.DifficultyData[_Mission.SelectedDifficulty].Money;
    }

    public void OnOKClicked()
    {
        // Show only displays the amount, so the player's money changes only here.
        GameManager.Instance.Money += _Mission.DifficultyData[_Mission.SelectedDifficulty].Money;
        Hide();
    }

    private void Hide()
    {
        PassedUI.SetActive(false);
        GameManager.Instance.MissionResultsMenu.Hide();
    }
}
