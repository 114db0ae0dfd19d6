using UnityEngine;
using TMPro;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Mission where the player pays a wager up front and gets Returns back only on reaching the
/// destination in time.
/// </summary>
public class WagerRaceMission : Mission
{
    public Vector3Int Destination { get; private set; } // Where the player must reach within the time limit
    /// <summary>
    /// Wager and Returns stay 0 until SetWagerValues is called; StartMission uses whatever values
    /// are set at that moment.
    /// </summary>
    public int Wager { get; private set; } = 0; // Money put up by the player to be wagered (can only get returns, i.e. return > wager)
    public int Returns { get; private set; } = 0; // Amount to be returned to the player if they succeed

    /// <summary>
    /// Unlike the time trial, each difficulty carries its own destination, time, wager caps and
    /// odds multiplier.
    /// </summary>
    public class WagerRaceDifficultyData
    {
        public int Time { get; private set; }
        public int MinWager { get; private set; }
        public int MaxWager { get; private set; }
        public float OddsMultiplier { get; private set; }
        public Vector3Int Destination { get; private set; }

        public WagerRaceDifficultyData(int time, int minWager, int maxWager, float oddsMultiplier, Vector3Int destination)
        {
            Time = time;
            MinWager = minWager;
            MaxWager = maxWager;
            OddsMultiplier = oddsMultiplier;
            Destination = destination;
        }
    }

    private GameObject _BaseUIObject; // Contains all timer UI elements, lets them be easily hidden when not needed

    private MissionTimerController _MissionTimer;
    private TMP_Text _DestinationText;
    private TMP_Text _WagerText;
    private TMP_Text _ReturnsText;

    private float _TimeRemaining = 0; // How much time the player has left on their mission timer

    // Defines possible rewards for each difficulty
    public Dictionary<Constants.MissionDifficulties, WagerRaceDifficultyData> DifficultyData { get; private set; } = new Dictionary<Constants.MissionDifficulties, WagerRaceDifficultyData>();

    public WagerRaceMission(Vector3Int missionSpawnPos) : base(missionSpawnPos)
    {
    }

    /// <summary>
    /// Generates the destination tile and stores possible rewards in case of success for each difficulty
    /// </summary>
    /// <returns></returns>
    public override bool Generate()
    {
        try
        {
            // Generate destination position
            List<Vector3Int> possibleDestinations = GameController.Instance.LSystem.Drawer.RoadPositions; // Get all road positions that can feasibly be reached
            // Shuffles the shared RoadPositions list in place before the three destination picks.
            possibleDestinations.Shuffle(); // Shuffle them, minimising the chance of a bug randomly repeating

            // Fill in the difficulty reward data
            DifficultyData[Constants.MissionDifficulties.Easy] = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.WagerRace.Easy, ConfigurationManager.Instance.Missions.Core.Time.Easy, possibleDestinations); // Generate mission data for easy
            DifficultyData[Constants.MissionDifficulties.Medium] = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.WagerRace.Medium, ConfigurationManager.Instance.Missions.Core.Time.Medium, possibleDestinations); // Generate mission data for medium
            DifficultyData[Constants.MissionDifficulties.Hard] = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.WagerRace.Hard, ConfigurationManager.Instance.Missions.Core.Time.Hard, possibleDestinations); // Generate mission data for hard

            IsGenerated = true;

            return true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("ERROR: Caught an exception when generating wager race mission, returning false. The exception is: " + e);

            return false;
        }
    }

    public override void StartMission(Constants.MissionDifficulties difficulty)
    {
        // Handle mission stuff
        SelectedDifficulty = difficulty;
        // Destination is only set once a difficulty is chosen; until then it keeps its default
        // value.
        Destination = DifficultyData[SelectedDifficulty].Destination;

        MinimapManager.Instance.AddIcon(DifficultyData[SelectedDifficulty].Destination, Constants.WagerRaceDestinationIconName, ColoursManager.Instance.Colours["MissionDestinationIcon"].Colour, ConfigurationManager.Instance.Missions.WagerRace.DestinationIconRenderSize, 0, Resources.Load<Sprite>("Minimap/Icons/minimapDestinationIcon"));

        _TimeRemaining = DifficultyData[SelectedDifficulty].Time;

        // Handle UI stuff
        _BaseUIObject = GameManager.Instance.MissionsUIGameObject.FindChild("WagerRace");

        _MissionTimer = _BaseUIObject.FindChild("HeaderFlyout").FindChild("Timer").GetComponent<MissionTimerController>();
        _DestinationText = _BaseUIObject.FindChild("DestinationText").GetComponent<TMP_Text>();

        if (StreetsManager.Instance.Streets.ContainsKey(Destination)) // If there's a relevant street number text for this destination tile
        {
            _DestinationText.SetText("Get to <color=yellow>" + StreetsManager.Instance.Streets[Destination] + "</color> before time runs out!");

            _DestinationText.gameObject.SetActive(true);
        }
        else // If not, just hide the destination text
        {
            _DestinationText.gameObject.SetActive(false);
        }

        // Setup wager + returns flyout
        _WagerText = _BaseUIObject.FindChild("WagerFlyout").FindChild("WagerText").GetComponent<TMP_Text>();
        // The UI text reads Wager and Returns as they are now, so SetWagerValues must be called
        // before StartMission.
        _WagerText.text = "WAGER: $" + Wager;

        _ReturnsText = _BaseUIObject.FindChild("ReturnsFlyout").FindChild("ReturnsText").GetComponent<TMP_Text>();
        _ReturnsText.text = "RETURNS: $" + Returns;

        // Take off wager amount from player as wagers are pre-paid
        GameManager.Instance.IncrementMoney(-Wager);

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
        MinimapManager.Instance.RemoveIcon(Constants.WagerRaceDestinationIconName);

        if (passed) // If the mission has been passed, the player obviously got to the destination so just give them their returns
        {
            // Only Returns is paid on a pass; the earlier wager deduction stands, so the net gain
            // is Returns minus Wager.
            GameManager.Instance.IncrementMoney(Returns);
        }

        _BaseUIObject.SetActive(false); // Hide UI

        _IsMissionStarted = false;
    }

    public void SetWagerValues(int wager, int returns)
    {
        Wager = wager;
        Returns = returns;
    }

    public override string GetRewardText()
    {
        if (SelectedDifficulty != Constants.MissionDifficulties.Sentinel)
        {
            // Shows the set Returns rather than any per-difficulty value, and Sentinel means no
            // difficulty was chosen.
            return "+$" + Returns;
        }
        else return "";
    }

    public override void SpawnMinimapIcon(string iconID)
    {
        MinimapManager.Instance.AddIcon(MissionSpawnPosition, iconID, ColoursManager.Instance.Colours["WagerRaceMissionIcon"].Colour, ConfigurationManager.Instance.Minimap.MissionIconRenderSize, 0, Resources.Load<Sprite>("Minimap/Icons/minimapWagerRaceIcon"));
    }

    public override void Update()
    {
        if (_IsMissionStarted)
        {
            // deltaTime is in seconds, scaled to milliseconds to match Time.
            _TimeRemaining -= (UnityEngine.Time.deltaTime * 1000); // Decrease time remaining by milliseconds passed

            UpdateTimeUI();

            // The time-out check comes first, so arriving on the frame time runs out is still a
            // fail.
            if (_TimeRemaining <= 0) // If we've gone past the time limit
            {
                MissionsManager.Instance.EndMission(false); // Player fails
            }
            else
            {
                // Check for success
                Vector3Int playerCellPos = GameManager.Instance.RoadsTilemap.WorldToCell(GameManager.Instance.PlayerCarGameObject.transform.position); // Get grid position of where player car is

                if (playerCellPos == Destination) // If player has reached destination
                {
                    MissionsManager.Instance.EndMission(true); // Player reached destination in time, passes mission
                }
            }
        }
    }

    private WagerRaceDifficultyData GenerateDataForDifficulty(WagerRaceDifficultyConfiguration missionConfig, MissionsTimeDifficultyConfiguration timeConfig, List<Vector3Int> possibleDestinations)
    {
        Randomizer.Regenerate();
        int index = Randomizer.RNG.Next(0, possibleDestinations.Count); // Select a random index
        Vector3Int dest = possibleDestinations[index];

        // Generate time based on the road path between mission spawn position and destination
        int time = GenerateTimeForDifficulty(timeConfig, MissionSpawnPosition, dest);

        // Round time (up) based on roundFactor
        time = System.Convert.ToInt32(System.Math.Ceiling(time * (1f / ConfigurationManager.Instance.Missions.Core.Time.RoundFactor)) * ConfigurationManager.Instance.Missions.Core.Time.RoundFactor);

        // Pick odds multiplier value
        Randomizer.Regenerate();
        // Odds bounds are scaled by 100 to draw an integer with two decimals of precision; the
        // upper bound is exclusive.
        int oddsValue = Randomizer.RNG.Next(System.Convert.ToInt32(missionConfig.OddsMultiplierLowerRange * 100), System.Convert.ToInt32(missionConfig.OddsMultiplierUpperRange * 100));
        // Turns the roll back into a multiplier snapped to the nearest multiple of
        // OddsMultiplierRoundFactor, e.g. a roll of 237 gives 2.37, and with a factor of 0.25 that
        // is 9.48, rounded to 9, giving 2.25.
        float oddsMultiplier = System.Convert.ToSingle(System.Math.Round(oddsValue / 100f / ConfigurationManager.Instance.Missions.WagerRace.OddsMultiplierRoundFactor, 0) * ConfigurationManager.Instance.Missions.WagerRace.OddsMultiplierRoundFactor); // Scale odds multiplier

        // The wager caps are copied straight from config; only the time, odds and destination are
        // random.
        return new WagerRaceDifficultyData(time, missionConfig.MinWagerCap, missionConfig.MaxWagerCap, oddsMultiplier, dest);
    }

    private void UpdateTimeUI()
    {
        _MissionTimer.UpdateTimer(_TimeRemaining);
    }
}
