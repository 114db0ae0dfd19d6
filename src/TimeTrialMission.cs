using UnityEngine;
using TMPro;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Mission that asks the player to drive from the spawn building to one random road tile before a
/// countdown runs out, with time and money set per difficulty.
/// </summary>
public class TimeTrialMission : Mission
{
    public Vector3Int Destination { get; private set; } // Where the player must reach within the time limit

    /// <summary>
    /// Time is in milliseconds, the same unit _TimeRemaining counts down in; Money is paid once on
    /// a pass.
    /// </summary>
    public struct TimeTrialDifficultyData
    {
        public int Time { get; private set; }
        public int Money { get; private set; }

        public TimeTrialDifficultyData(int time, int money)
        {
            Time = time;
            Money = money;
        }
    }

    private GameObject _BaseUIObject; // Contains all timer UI elements, lets them be easily hidden when not needed

    private MissionTimerController _MissionTimer;
    private TMP_Text _DestinationText;

    private float _TimeRemaining = 0; // How much time the player has left on their mission timer

    // Defines possible rewards for each difficulty, as time and money
    public Dictionary<Constants.MissionDifficulties, TimeTrialDifficultyData> DifficultyData { get; private set; } = new Dictionary<Constants.MissionDifficulties, TimeTrialDifficultyData>();

    public TimeTrialMission(Vector3Int missionSpawnPos) : base(missionSpawnPos)
    {
    }

    /// <summary>
    /// Generates the destination tile and stores possible rewards in case of success for each difficulty
    /// </summary>
    /// <returns></returns>
    public override bool Generate()
    {
        // Any exception during generation is logged and turned into false, so callers must check
        // the result before starting the mission.
        try
        {
            // Generate destination position
            List<Vector3Int> possibleDestinations = GameController.Instance.LSystem.Drawer.RoadPositions; // Get all road positions that can feasibly be reached
            // This shuffles the shared RoadPositions list in place, so every other reader of that
            // list sees the new order.
            possibleDestinations.Shuffle(); // Shuffle them, minimising the chance of a bug randomly repeating
            Randomizer.Regenerate(); // Regenerate Randomizer to get a new seed, minimising chance of a bug randomly repeating
            // Next's upper bound is exclusive, so index stays within the list; an empty road list
            // makes this throw and Generate return false.
            int index = Randomizer.RNG.Next(0, possibleDestinations.Count); // Select a random index
            Destination = possibleDestinations[index];

            // Fill in the difficulty reward data
            DifficultyData[Constants.MissionDifficulties.Easy] = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.TimeTrial.Easy, ConfigurationManager.Instance.Missions.Core.Time.Easy); // Generate mission data for easy
            DifficultyData[Constants.MissionDifficulties.Medium] = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.TimeTrial.Medium, ConfigurationManager.Instance.Missions.Core.Time.Medium); // Generate mission data for medium
            DifficultyData[Constants.MissionDifficulties.Hard] = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.TimeTrial.Hard, ConfigurationManager.Instance.Missions.Core.Time.Hard); // Generate mission data for hard        

            IsGenerated = true;

            return true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("ERROR: Caught an exception when generating time trial mission, returning false. The exception is: " + e);

            return false;
        }
    }

    public override void StartMission(Constants.MissionDifficulties difficulty)
    {
        SelectedDifficulty = difficulty;

        MinimapManager.Instance.AddIcon(Destination, Constants.TimeTrialDestinationIconName, ColoursManager.Instance.Colours["MissionDestinationIcon"].Colour, ConfigurationManager.Instance.Missions.TimeTrial.DestinationIconRenderSize, 0, Resources.Load<Sprite>("Minimap/Icons/minimapDestinationIcon"));

        // The countdown starts from the full limit of the chosen difficulty; Update then subtracts
        // elapsed milliseconds every frame.
        _TimeRemaining = DifficultyData[SelectedDifficulty].Time;

        _BaseUIObject = GameManager.Instance.MissionsUIGameObject.FindChild("TimeTrial"); // Find the time trial base UI object

        // Setup UI
        _MissionTimer = _BaseUIObject.FindChild("HeaderFlyout").FindChild("Timer").GetComponent<MissionTimerController>();
        _DestinationText = _BaseUIObject.FindChild("DestinationText").GetComponent<TMP_Text>();

        // Not every road tile has a street name, so the text is hidden rather than showing an
        // empty name.
        if (StreetsManager.Instance.Streets.ContainsKey(Destination)) // If there's a relevant street number text for this destination tile
        {
            _DestinationText.SetText("Get to <color=yellow>" + StreetsManager.Instance.Streets[Destination] + "</color> before time runs out!");

            _DestinationText.gameObject.SetActive(true);
        }
        else // If not, just hide the destination text
        {
            _DestinationText.gameObject.SetActive(false);
        }

        // Add visual alarms to timer
        for (int i = 10000; i >= 0; i -= 1000)
        {
            _MissionTimer.AddTime(i);
        }

        // Start timer
        _MissionTimer.StartTimer(DifficultyData[SelectedDifficulty].Time);

        UpdateTimeUI();

        _BaseUIObject.SetActive(true);

        _IsMissionStarted = true;
    }

    public override void EndMission(bool passed)
    {
        _MissionTimer.StopTimer();
        // The icon is removed by its fixed name, so only one time trial destination icon can be
        // shown at once.
        MinimapManager.Instance.RemoveIcon(Constants.TimeTrialDestinationIconName);

        if (passed) // If the mission has been passed, the player obviously got to the destination so just give them their rewards
        {
            GameManager.Instance.IncrementMoney(DifficultyData[SelectedDifficulty].Money);
        }

        _BaseUIObject.SetActive(false); // Hide UI

        _IsMissionStarted = false;
    }

    public override string GetRewardText()
    {
        // Sentinel marks that no difficulty was chosen; looking it up in DifficultyData would
        // throw.
        if (SelectedDifficulty != Constants.MissionDifficulties.Sentinel)
        {
            return "+$" + DifficultyData[SelectedDifficulty].Money;
        }
        else return "";
    }

    public override void SpawnMinimapIcon(string iconID)
    {
        MinimapManager.Instance.AddIcon(MissionSpawnPosition, iconID, ColoursManager.Instance.Colours["TimeTrialMissionIcon"].Colour, ConfigurationManager.Instance.Minimap.MissionIconRenderSize, 0, Resources.Load<Sprite>("Minimap/Icons/minimapTimeTrialIcon"));
    }

    public override void Update()
    {
        if (_IsMissionStarted)
        {
            // deltaTime is in seconds, so multiplying by 1000 keeps the countdown in milliseconds.
            _TimeRemaining -= (UnityEngine.Time.deltaTime * 1000); // Decrease time remaining by milliseconds passed
            
            UpdateTimeUI();

            // The time-out check comes before the arrival check, so reaching the destination on
            // the frame time hits zero still counts as a fail.
            if (_TimeRemaining <= 0) // If we've gone past the time limit
            {
                MissionsManager.Instance.EndMission(false); // Player fails
            }
            else
            {
                // Check for success
                Vector3Int playerCellPos = GameManager.Instance.RoadsTilemap.WorldToCell(GameManager.Instance.PlayerCarGameObject.transform.position); // Get grid position of where player car is

                // Success needs an exact cell match on the roads tilemap, so driving past the tile
                // without entering it does not count.
                if (playerCellPos == Destination) // If player has reached destination
                {
                    MissionsManager.Instance.EndMission(true); // Player reached destination in time, passes mission
                }
            }
        }
    }

    private TimeTrialDifficultyData GenerateDataForDifficulty(TimeTrialDifficultyConfiguration missionConfig, MissionsTimeDifficultyConfiguration timeConfig)
    {
        // Pick money value
        Randomizer.Regenerate();
        // Money is snapped to the nearest multiple of MoneyRoundFactor, e.g. a roll of 1234 with a
        // factor of 50 gives 24.68, rounded to 25, giving 1250. The upper range value is exclusive
        // in Next.
        int rewardMoney = System.Convert.ToInt32(System.Math.Round(Randomizer.RNG.Next(missionConfig.MoneyLowerRange, missionConfig.MoneyUpperRange) / (float)ConfigurationManager.Instance.Missions.Core.MoneyRoundFactor) * ConfigurationManager.Instance.Missions.Core.MoneyRoundFactor); // Scale money reward

        // Generate time based on the road path between mission spawn position and destination
        int time = GenerateTimeForDifficulty(timeConfig, MissionSpawnPosition, Destination);

        // Round time (up) based on roundFactor
        time = System.Convert.ToInt32(System.Math.Ceiling(time * (1f / ConfigurationManager.Instance.Missions.Core.Time.RoundFactor)) * ConfigurationManager.Instance.Missions.Core.Time.RoundFactor);

        return new TimeTrialDifficultyData(time, rewardMoney);
    }

    private void UpdateTimeUI()
    {
        _MissionTimer.UpdateTimer(_TimeRemaining);
    }
}
