/*
 * Holds the mission result screens. Show freezes the game and opens the sub-menu that matches the
 * mission's type and outcome. Each sub-menu's OK handler calls Hide, which lets time run and
 * pausing happen again.
 */
using UnityEngine;

public class MissionResultsMenu : MonoBehaviour
{
    public GameObject MissionResultsUI;
    public TimeTrialPassedMenu TimeTrialPassedMenu;
    public TimeTrialFailedMenu TimeTrialFailedMenu;
    public CollectionPassedMenu CollectionPassedMenu;
    public CollectionFailedMenu CollectionFailedMenu;
    public WagerRacePassedMenu WagerRacePassedMenu;
    public WagerRaceFailedMenu WagerRaceFailedMenu;


    public void Start()
    {

    }

    public void Show(Mission mission, bool passed)
    {
        // Flags the game as paused and blocks further pausing until Hide reverses both flags.
        GameManager.Instance.IsPaused = true;
        GameManager.Instance.CanPause = false;
        Time.timeScale = 0f;

        MissionResultsUI.SetActive(true);

        // Matching is by exact runtime type, so a subclass of any of these mission types opens no
        // sub-menu and only the container panel shows.
        if (mission.GetType() == typeof(TimeTrialMission))
        {
            if (passed)
            {
                TimeTrialPassedMenu.Show((TimeTrialMission)mission);
            }
            else
            {
                TimeTrialFailedMenu.Show((TimeTrialMission)mission);
            }
        }
        else if (mission.GetType() == typeof(CollectionMission))
        {
            if (passed)
            {
                CollectionPassedMenu.Show((CollectionMission)mission);
            }
            else
            {
                CollectionFailedMenu.Show((CollectionMission)mission);
            }
        }
        else if (mission.GetType() == typeof(WagerRaceMission))
        {
            if (passed)
            {
                WagerRacePassedMenu.Show((WagerRaceMission)mission);
            }
            else
            {
                WagerRaceFailedMenu.Show((WagerRaceMission)mission);
            }
        }
    }

    public void Hide()
    {
        // Time scale is set back to exactly 1, not to whatever value it had before Show, and the
        // sub-menu panels are left for their own Hide methods.
        GameManager.Instance.IsPaused = false;
        GameManager.Instance.CanPause = true;
        Time.timeScale = 1f;

        MissionResultsUI.SetActive(false);
    }
}
