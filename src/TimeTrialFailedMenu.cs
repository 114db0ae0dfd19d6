/*
 * Shows the panel for a failed time trial, and clicking OK closes it and has the shared results
 * menu resume the game.
 */
using UnityEngine;
using TMPro;

public class TimeTrialFailedMenu : MonoBehaviour
{
    public GameObject FailedUI;
    private TimeTrialMission _Mission;

    public void Show(TimeTrialMission mission)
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
