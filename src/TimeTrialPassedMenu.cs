/*
 * Shows the panel for a passed time trial, with the money reward for the chosen difficulty. That
 * money is added to the player's total only when OK is clicked, and then both menus close.
 */
using UnityEngine;
using TMPro;

public class TimeTrialPassedMenu : MonoBehaviour
{
    public GameObject PassedUI;
    private TimeTrialMission _Mission;

    public void Show(TimeTrialMission mission)
    {
        _Mission = mission;
        PassedUI.SetActive(true);
        PassedUI.FindChild("Panel").FindChild("RewardText").GetComponent<TMP_Text>().text = "MONEY: $" + _Mission.DifficultyData[_Mission.SelectedDifficulty].Money;
    }

    public void OnOKClicked()
    {
        // The reward is read again at click time from the same difficulty entry that Show
        // displayed.
        GameManager.Instance.Money += _Mission.DifficultyData[_Mission.SelectedDifficulty].Money;
        Hide();
    }

    private void Hide()
    {
        PassedUI.SetActive(false);
        GameManager.Instance.MissionResultsMenu.Hide();
    }
}
