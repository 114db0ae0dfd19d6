using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu a mission building opens: shows the mission's time and reward per difficulty (for a
/// wager race its wager range and odds), lets the player pick a difficulty (and a wager) and start.
/// </summary>
public class MissionInfoMenu : MonoBehaviour
{
    #region Variables: Private
    private Mission _Mission;
    private Constants.MissionDifficulties _SelectedDifficulty;
    private int _Wager;

    private bool _IsInitialized;
    private TMP_Text _TitleText;
    private TMP_Text _InfoText;
    private GameObject _WagerDownButtonObject;
    private GameObject _WagerUpButtonObject;
    #endregion

    #region Methods: Public
    /// <summary>
    /// Generates the mission if needed and opens the menu on it, with Easy selected. The game
    /// state is Paused while the menu is open, so the building does not open it again.
    /// </summary>
    /// <param name="mission">The mission to show.</param>
    public void Show(Mission mission)
    {
        if (!mission.IsGenerated && !mission.Generate())
        {
            Debug.LogError("ERROR: Failed to generate the mission, so its info menu is not shown.");
            return;
        }

        // Wired here rather than in Start, as the menu starts inactive in the scene.
        if (!_IsInitialized)
        {
            Initialize();
        }

        _Mission = mission;

        if (_Mission is TimeTrialMission)
        {
            _TitleText.text = "TIME TRIAL";
        }
        else if (_Mission is CollectionMission)
        {
            _TitleText.text = "COLLECTION";
        }
        else
        {
            _TitleText.text = "WAGER RACE";
        }

        _WagerDownButtonObject.SetActive(_Mission is WagerRaceMission);
        _WagerUpButtonObject.SetActive(_Mission is WagerRaceMission);

        SelectDifficulty(Constants.MissionDifficulties.Easy);

        gameObject.SetActive(true);
        GameManager.Instance.SetGameState(Constants.GameState.Paused);
    }
    #endregion

    #region Methods: Private
    /// <summary>
    /// Finds the child texts and wires the buttons' listeners once.
    /// </summary>
    private void Initialize()
    {
        _TitleText = gameObject.FindChild("TitleText").GetComponent<TMP_Text>();
        _InfoText = gameObject.FindChild("InfoText").GetComponent<TMP_Text>();
        _WagerDownButtonObject = gameObject.FindChild("WagerDownButton");
        _WagerUpButtonObject = gameObject.FindChild("WagerUpButton");

        gameObject.FindChild("EasyButton").GetComponent<Button>().onClick.AddListener(() => SelectDifficulty(Constants.MissionDifficulties.Easy));
        gameObject.FindChild("MediumButton").GetComponent<Button>().onClick.AddListener(() => SelectDifficulty(Constants.MissionDifficulties.Medium));
        gameObject.FindChild("HardButton").GetComponent<Button>().onClick.AddListener(() => SelectDifficulty(Constants.MissionDifficulties.Hard));
        _WagerDownButtonObject.GetComponent<Button>().onClick.AddListener(() => ChangeWager(-1));
        _WagerUpButtonObject.GetComponent<Button>().onClick.AddListener(() => ChangeWager(1));
        gameObject.FindChild("StartButton").GetComponent<Button>().onClick.AddListener(StartMission);
        gameObject.FindChild("CancelButton").GetComponent<Button>().onClick.AddListener(Close);

        _IsInitialized = true;
    }

    /// <summary>
    /// Selects a difficulty; a wager race's wager goes to that difficulty's minimum.
    /// </summary>
    private void SelectDifficulty(Constants.MissionDifficulties difficulty)
    {
        _SelectedDifficulty = difficulty;

        if (_Mission is WagerRaceMission wagerRace)
        {
            _Wager = wagerRace.DifficultyData[difficulty].MinWager;
        }

        UpdateInfoText();
    }

    /// <summary>
    /// Moves a wager race's wager by steps of a tenth of the selected difficulty's wager range,
    /// kept within MinWager..MaxWager.
    /// </summary>
    /// <param name="steps">The number of steps, negative to lower the wager.</param>
    private void ChangeWager(int steps)
    {
        if (_Mission is WagerRaceMission wagerRace)
        {
            WagerRaceMission.WagerRaceDifficultyData data = wagerRace.DifficultyData[_SelectedDifficulty];
            int step = System.Math.Max(1, (data.MaxWager - data.MinWager) / 10);

            _Wager = System.Math.Clamp(_Wager + (steps * step), data.MinWager, data.MaxWager);

            UpdateInfoText();
        }
    }

    /// <summary>
    /// Sets a wager race's wager and returns, closes the menu and starts the mission.
    /// </summary>
    private void StartMission()
    {
        if (_Mission is WagerRaceMission wagerRace)
        {
            wagerRace.SetWagerValues(_Wager, GetReturns(wagerRace));
        }

        Close();
        MissionsManager.Instance.StartMission(_Mission, _SelectedDifficulty);
    }

    /// <summary>
    /// A wager race's returns: the wager at the selected difficulty's odds.
    /// </summary>
    private int GetReturns(WagerRaceMission wagerRace)
    {
        return (int)(_Wager * wagerRace.DifficultyData[_SelectedDifficulty].OddsMultiplier);
    }

    /// <summary>
    /// Hides the menu and returns the game to Playing.
    /// </summary>
    private void Close()
    {
        gameObject.SetActive(false);
        GameManager.Instance.SetGameState(Constants.GameState.Playing);
    }

    /// <summary>
    /// Writes one line per difficulty, the selected one marked with "&gt;", and a wager race's
    /// current wager and returns.
    /// </summary>
    private void UpdateInfoText()
    {
        StringBuilder info = new StringBuilder();

        foreach (Constants.MissionDifficulties difficulty in new[] { Constants.MissionDifficulties.Easy, Constants.MissionDifficulties.Medium, Constants.MissionDifficulties.Hard })
        {
            info.Append(difficulty == _SelectedDifficulty ? "> " : "  ");
            info.Append(difficulty.ToString().ToUpper()).Append(": ");

            if (_Mission is TimeTrialMission timeTrial)
            {
                info.Append("TIME ").Append(FormatTime(timeTrial.DifficultyData[difficulty].Time))
                    .Append(", REWARD $").Append(timeTrial.DifficultyData[difficulty].Money);
            }
            else if (_Mission is CollectionMission collection)
            {
                info.Append("TIME ").Append(FormatTime(collection.DifficultyData[difficulty].Time))
                    .Append(", ITEMS ").Append(collection.DifficultyData[difficulty].ItemPositions.Count)
                    .Append(", REWARD $").Append(collection.DifficultyData[difficulty].Money);
            }
            else if (_Mission is WagerRaceMission wagerRace)
            {
                info.Append("TIME ").Append(FormatTime(wagerRace.DifficultyData[difficulty].Time))
                    .Append(", WAGER $").Append(wagerRace.DifficultyData[difficulty].MinWager)
                    .Append("-$").Append(wagerRace.DifficultyData[difficulty].MaxWager)
                    .Append(", ODDS x").Append(wagerRace.DifficultyData[difficulty].OddsMultiplier.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            }

            info.AppendLine();
        }

        if (_Mission is WagerRaceMission race)
        {
            info.Append("WAGER: $").Append(_Wager)
                .Append(", RETURNS: $").Append(GetReturns(race));
        }

        _InfoText.text = info.ToString();
    }

    /// <summary>
    /// Formats milliseconds as minutes and seconds, e.g. 95000 as "01:35".
    /// </summary>
    private static string FormatTime(int ms)
    {
        int seconds = ms / 1000;

        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
    #endregion
}
