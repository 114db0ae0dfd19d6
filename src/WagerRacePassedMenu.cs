/*
 * Shows the panel for a won wager race, with the mission's Returns as the reward. That same amount
 * is added to the player's money only when OK is clicked, and then the results menu closes.
 */
using UnityEngine;
using TMPro;

public class WagerRacePassedMenu : MonoBehaviour
{
    public GameObject PassedUI;
    private WagerRaceMission _Mission;

    public void Show(WagerRaceMission mission)
    {
        _Mission = mission;
        PassedUI.SetActive(true);
        PassedUI.FindChild("Panel").FindChild("RewardText").GetComponent<TMP_Text>().text = "MONEY: $" + _Mission.Returns;
    }

    public void OnOKClicked()
    {
        GameManager.Instance.Money += _Mission.Returns;
        Hide();
    }

    private void Hide()
    {
        PassedUI.SetActive(false);
        GameManager.Instance.MissionResultsMenu.Hide();
    }
}
