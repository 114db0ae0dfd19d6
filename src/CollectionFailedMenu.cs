/*
 * Shows the panel for a failed collection mission, and clicking OK hides it and has the shared
 * results menu resume the game.
 */
using TMPro;
using UnityEngine;

public class CollectionFailedMenu : MonoBehaviour
{
    public GameObject FailedUI;
    private CollectionMission _Mission;

    public void Show(CollectionMission mission)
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
