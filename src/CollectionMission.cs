/*
 * Builds and runs a timed collection mission in which the player drives to a set of road cells
 * before a millisecond countdown ends. Generate works out money, time and item cells for each of
 * the three difficulties from shuffled road positions. StartMission takes one difficulty and sets
 * up minimap icons and the UI. Update then counts down, checks the player's cell against the
 * remaining items, and asks MissionsManager to end the mission on timeout or when every item is
 * collected. EndMission removes icons, pays the reward on a pass and resets state, while the
 * abstract Mission base supplies the spawn position, difficulty and path-based time estimate.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using static Constants;
using TMPro;
using UnityEngine.U2D;
using LSystemGeneration;

public class CollectionMission : Mission
{
    /// <summary>
    /// Per-difficulty result of Generate. Because this is a struct holding a list reference, every
    /// copy shares the same ItemPositions list, so removing items through one copy is seen by all
    /// of them.
    /// </summary>
    public struct CollectionDifficultyData
    {
        public int Time { get; private set; }
        public int Money { get; private set; }
        public List<Vector3Int> ItemPositions { get; private set; }

        public CollectionDifficultyData(int time, int money, List<Vector3Int> itemPositions)
        {
            Time = time;
            Money = money;
            ItemPositions = itemPositions;
        }
    }

    public Dictionary<MissionDifficulties, CollectionDifficultyData> DifficultyData { get; private set; } = new Dictionary<MissionDifficulties, CollectionDifficultyData>();

    private GameObject _BaseUIObject;
    private MissionTimerController _MissionTimer;
    private TMP_Text _ItemsText;

    /// <summary>
    /// Counts down in milliseconds. StartMission loads it from the difficulty's Time and Update
    /// subtracts deltaTime * 1000 each frame.
    /// </summary>
    private float _TimeRemaining = 0f;
    private int _ItemsCollected = 0;
    private int _TotalItems = 0;
    /// <summary>
    /// After StartMission this is the same list object as the selected difficulty's ItemPositions,
    /// not a copy, so collecting items also shrinks the stored difficulty data.
    /// </summary>
    private List<Vector3Int> _RemainingItemPositions = new List<Vector3Int>();

    public CollectionMission(Vector3Int missionSpawnPos) : base(missionSpawnPos)
    {

    }

    /// <summary>
    /// Fills DifficultyData for Easy, Medium and Hard from one shuffled list of road cells. Any
    /// exception is logged and returns false, leaving IsGenerated unchanged, though entries written
    /// before the failure stay in the dictionary.
    /// </summary>
    public override bool Generate()
    {
        try
        {
            List<Vector3Int> possibleDestinations = GameController.Instance.LSystem.Drawer.RoadPositions;
            possibleDestinations.Shuffle();

            DifficultyData[MissionDifficulties.Easy]
                          = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.Collection.Easy, ConfigurationManager.Instance.Missions.Core.Time.Easy, possibleDestinations);
            DifficultyData[MissionDifficulties.Medium]
                           = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.Collection.Medium, ConfigurationManager.Instance.Missions.Core.Time.Medium, possibleDestinations);
            DifficultyData[MissionDifficulties.Hard]
                           = GenerateDataForDifficulty(ConfigurationManager.Instance.Missions.Collection.Hard, ConfigurationManager.Instance.Missions.Core.Time.Hard, possibleDestinations);

            IsGenerated = true;
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError($"ERROR: Caught an exception when generating collection mission, returning false. The exception is: {ex}");
            return false;
        }
    }

    public override void StartMission(MissionDifficulties difficulty)
    {
        SelectedDifficulty = difficulty;
        foreach (Vector3Int itemPosition in DifficultyData[SelectedDifficulty].ItemPositions)
        {
            MinimapManager.Instance.AddIcon(itemPosition,
                                            CollectionItemDestinationPrefix + itemPosition.ToString(),
                                            ColoursManager.Instance.Colours["CollectionItemIcon"].Colour,
                                            ConfigurationManager.Instance.Missions.Collection.DestinationIconRenderSize,
                                            0,
                                            Resources.Load<Sprite>("Minimap/Icons/minimapDestinationIcon"));
        }

        _TimeRemaining = DifficultyData[SelectedDifficulty].Time;

        _RemainingItemPositions = DifficultyData[SelectedDifficulty].ItemPositions;
        // Taken right after assigning the shared list, before Update removes anything from it, so
        // it holds the full item count for the run.
        _TotalItems = _RemainingItemPositions.Count;

        _BaseUIObject = GameManager.Instance.MissionsUIGameObject.FindChild("Collection");
        _MissionTimer = _BaseUIObject.FindChild("HeaderFlyout").FindChild("Timer").GetComponent<MissionTimerController>();
        _ItemsText = _BaseUIObject.FindChild("ItemsFlyout").FindChild("ItemsText").GetComponent<TMP_Text>();
        _ItemsText.text = "ITEMS: " + _ItemsCollected + " / " + _TotalItems;
        _ItemsText.gameObject.SetActive(true);

        // Calls AddTime eleven times in descending order, 10000, 9000 and so on down to 0, before
        // the timer is started with the mission time.
        for (int i = 10000; i >= 0; i -= 1000)
        {
            _MissionTimer.AddTime(i);
        }
        _MissionTimer.StartTimer(DifficultyData[SelectedDifficulty].Time);
        UpdateTimeUI();
        _BaseUIObject.SetActive(true);
        _IsMissionStarted = true;
    }

    public override void EndMission(bool passed)
    {
        // Icons for collected items were already removed in Update, so this loop only finds
        // uncollected ones. It must run before the Clear below, because that is the same list and
        // would then be empty.
        foreach (Vector3Int destinationPos in DifficultyData[SelectedDifficulty].ItemPositions.ToList())
        {
            MinimapManager.Instance.RemoveIcon(CollectionItemDestinationPrefix + destinationPos.ToString());
        }
        if (passed)
        {
            GameManager.Instance.IncrementMoney(DifficultyData[SelectedDifficulty].Money);
        }

        _MissionTimer.StopTimer();
        _RemainingItemPositions.Clear();
        // The count is reset here and not in StartMission, so the items text starts at 0 on the
        // next run only if the previous run ended through this method.
        _ItemsCollected = 0;
        _BaseUIObject.SetActive(false);
        _IsMissionStarted = false;
    }

    public override string GetRewardText()
    {
        // Sentinel means no difficulty has been chosen yet, so no reward is shown. Otherwise, for
        // example, Money 1250 gives "+$1250".
        return SelectedDifficulty != MissionDifficulties.Sentinel ? "+$" + DifficultyData[SelectedDifficulty].Money : "";
    }

    public override void SpawnMinimapIcon(string iconID)
    {
        MinimapManager.Instance.AddIcon(MissionSpawnPosition,
                                        iconID,
                                        ColoursManager.Instance.Colours["CollectionMissionIcon"].Colour,
                                        ConfigurationManager.Instance.Minimap.MissionIconRenderSize,
                                        0,
                                        Resources.Load<Sprite>("Minimap/Icons/minimapCollectionIcon"));
    }

    public override void Update()
    {
        if (_IsMissionStarted)
        {
            // Time.deltaTime is in seconds, so scaling by 1000 keeps the countdown in the same
            // milliseconds as the generated mission time.
            _TimeRemaining -= Time.deltaTime * 1000f;
            UpdateTimeUI();

            if (_TimeRemaining <= 0f)
            {
                MissionsManager.Instance.EndMission(false, true);
            }
            else
            {
                // Items are matched by exact cell equality: the car's world position is converted
                // to a RoadsTilemap cell and compared with each remaining item cell.
                Vector3Int playerCellPosition = GameManager.Instance.RoadsTilemap.WorldToCell(GameManager.Instance.PlayerCarGameObject.transform.position);
                // Iterates a snapshot because items are removed from the list inside the loop, and
                // enumerating the list itself would then throw. If a cell was picked twice, both
                // copies match on the same frame and both count.
                foreach (Vector3Int itemPosition in _RemainingItemPositions.ToList())
                {
                    if (playerCellPosition == itemPosition)
                    {
                        _RemainingItemPositions.Remove(itemPosition);
                        _ItemsCollected++;
                        _ItemsText.text = "ITEMS: " + _ItemsCollected + " / " + _TotalItems;
                        MinimapManager.Instance.RemoveIcon(CollectionItemDestinationPrefix + itemPosition.ToString());
                        AudioManager.Instance.PlayFile(AudioManager.Instance.LoadedFiles["CollectedSFX"], false);
                        if (_ItemsCollected == _TotalItems)
                        {
                            // This can run mid-loop, and the snapshot keeps the iteration valid
                            // even if ending the mission clears the list.
                            MissionsManager.Instance.EndMission(true, true);
                        }
                    }
                }
            }
        }
    }

    private CollectionDifficultyData GenerateDataForDifficulty(CollectionDifficultyConfiguration missionConfig, MissionsTimeDifficultyConfiguration timeConfig, List<Vector3Int> possibleDestinations)
    {
        Randomizer.Regenerate();
        // Money is a random value from the configured range, rounded to the nearest multiple of
        // MoneyRoundFactor. For example, 1234 with factor 50 gives 1234 / 50 = 24.68, which rounds
        // to 25, giving 1250.
        int money = Convert.ToInt32(Math.Round(((float)Randomizer.RNG.Next(missionConfig.MoneyLowerRange, missionConfig.MoneyUpperRange) / ConfigurationManager.Instance.Missions.Core.MoneyRoundFactor))
                                                * ConfigurationManager.Instance.Missions.Core.MoneyRoundFactor);

        Randomizer.Regenerate();
        int numDestinations = Randomizer.RNG.Next(missionConfig.DestinationsLowerRange, missionConfig.DestinationsUpperRange);
        List<Vector3Int> destinations = new List<Vector3Int>();
        // Each pick is independent, so the same road cell can appear more than once, and
        // numDestinations counts picks, not distinct cells.
        for (int i = 0; i < numDestinations; i++)
        {
            Randomizer.Regenerate();
            int selection = Randomizer.RNG.Next(0, possibleDestinations.Count);
            destinations.Add(possibleDestinations[selection]);
        }

        float furthestDistance = 0f;
        Vector3Int originPos = SentinelVector3Int;
        Vector3Int destPos = SentinelVector3Int;

        // Compares every ordered pair to find the two items farthest apart, and their path sets
        // the base time. Equal cells have distance 0 and never replace the result, so with fewer
        // than two distinct cells both ends stay at SentinelVector3Int.
        foreach (Vector3Int pos1 in destinations)
        {
            foreach (Vector3Int pos2 in destinations)
            {
                float distance = Vector3Int.Distance(pos1, pos2);
                if (distance > furthestDistance)
                {
                    originPos = pos1;
                    destPos = pos2;
                    furthestDistance = distance;
                }
            }
        }

        // Adds a fixed allowance per pick, then rounds up to a multiple of Time.RoundFactor. For
        // example, 43200 with factor 5000 gives 43200 / 5000 = 8.64, whose ceiling 9 gives 45000.
        int missionTime = GenerateTimeForDifficulty(timeConfig, originPos, destPos) + (missionConfig.TimePerDestination * numDestinations);
        missionTime = Convert.ToInt32(Math.Ceiling(missionTime * (1f / ConfigurationManager.Instance.Missions.Core.Time.RoundFactor))
                                            * ConfigurationManager.Instance.Missions.Core.Time.RoundFactor);

        return new CollectionDifficultyData(missionTime, money, destinations);
    }

    private void UpdateTimeUI()
    {
        _MissionTimer.UpdateTimer(_TimeRemaining);
    }
}

/// <summary>
/// Base for mission types. It holds where the mission is offered, whether Generate succeeded and
/// which difficulty was chosen, with Sentinel meaning none yet.
/// </summary>
public abstract class Mission
{
    public Vector3Int MissionSpawnPosition { get; private set; }

    public bool IsGenerated { get; protected set; }

    public Constants.MissionDifficulties SelectedDifficulty { get; protected set; } = Constants.MissionDifficulties.Sentinel;

    protected bool _IsMissionStarted;
    private float _CarMaxSpeed;

    public Mission(Vector3Int missionSpawnPos)
    {
        MissionSpawnPosition = missionSpawnPos;
        // MaxSpeed is copied once here, so every time estimate from this mission uses the speed
        // the car had at construction.
        _CarMaxSpeed = GameManager.Instance.PlayerCarGameObject.GetComponent<CarController>().MaxSpeed;
    }

    public abstract bool Generate();

    public abstract void StartMission(Constants.MissionDifficulties difficulty);

    public abstract void EndMission(bool passed);

    public abstract string GetRewardText();

    public abstract void SpawnMinimapIcon(string iconID);

    public abstract void Update();

    /// <summary>
    /// Estimates a time as path node count times BaseRoadTime, scaled by (car max speed /
    /// BaseSpeed) / SpeedTimeRatio. For example, 40 nodes x 500 = 20000, and speed 10 over base 5
    /// gives 2, which divided by ratio 4 gives 0.5, so the result is 10000.
    /// </summary>
    protected int GenerateTimeForDifficulty(MissionsTimeDifficultyConfiguration config, Vector3Int originPos, Vector3Int destPos)
    {
        List<PathNode> path = Pathfinder.FindPath(originPos, destPos);
        int baseTime = path.Count * config.BaseRoadTime;
        float speedRatio = _CarMaxSpeed / ConfigurationManager.Instance.Missions.Core.Time.BaseSpeed;
        float timeRatio = speedRatio / config.SpeedTimeRatio;
        int missionTime = Convert.ToInt32(baseTime * timeRatio);

        return missionTime;
    }
}
