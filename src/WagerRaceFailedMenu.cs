/*
 * Shows the panel for a lost wager race, and clicking OK closes it and has the shared results menu
 * resume the game.
 */
using UnityEngine;
using TMPro;

public class WagerRaceFailedMenu : MonoBehaviour
{
    public GameObject FailedUI;
    private WagerRaceMission _Mission;

    public void Show(WagerRaceMission mission)
    {
        _Mission = mission;

        FailedUI.SetActive(true);
    }

    public void OnOKClicked()
    {
        Hide();
    }

    private void Hide()
    {
        FailedUI.SetActive(false);
        GameManager.Instance.MissionResultsMenu.Hide();
    }
}
