using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Spawns missions on buildings in the player's current chunk once the player stays there long
/// enough, and runs the one active mission.
/// </summary>
public class MissionsManager : MonoBehaviour
{
    public List<Vector3Int> MissionBuildingPositions { get; private set; } = new List<Vector3Int>(); // Stores the positions of tiles with buildings on them
    public bool IsOnMission { get; private set; } = false;
    public Dictionary<string, Mission> GeneratedMissions { get; private set; }= new Dictionary<string, Mission>(); // Stores the generated missions by unique string ID

    private int _PreviousChunkX;
    private int _PreviousChunkY;
    private float _TimeSpentInChunk;
    private bool _SpawnedChunkMissions;

    private Mission _CurrentMission = null;

    private static MissionsManager _Instance;

    #region MissionsManager Singleton
    public static MissionsManager Instance
    {
        get
        {
            // The instance is searched for lazily on first use and cached afterwards.
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MissionsManager>();
            }

            return _Instance;
        }
    }
    #endregion

    #region Functionality
    public void ShowMission(Mission mission)
    {
        GameManager.Instance.MissionInfoMenu.Show(mission);
    }

    public void StartMission(Mission mission, Constants.MissionDifficulties difficulty)
    {
        // Remove from minimap and despawn
        DespawnMissions();

        // Start mission
        _CurrentMission = mission;

        GameManager.Instance.CurrentMusicFile = AudioManager.Instance.AudioGroups["MissionsBGMGroup"].GetRandomFile();
        AudioManager.Instance.PlayFile(GameManager.Instance.CurrentMusicFile, false);
        IsOnMission = true;

        // Resetting the chunk timer means missions reappear only after a fresh full delay once
        // this mission ends.
        _SpawnedChunkMissions = false;
        _TimeSpentInChunk = 0; // Reset counter

        _CurrentMission.StartMission(difficulty);
    }

    /// <summary>
    /// showResult false skips the results overlay and restarts ambient music directly instead.
    /// </summary>
    public void EndMission(bool passed, bool showResult = true)
    {
        _CurrentMission.EndMission(passed);

        if (showResult)
        {
            if (passed)
            {
                GameManager.Instance.MissionResultsOverlayController.ShowPassed(_CurrentMission.GetRewardText());
            }
            else
            {
                GameManager.Instance.MissionResultsOverlayController.ShowFailed();
            }
        }
        else
        {
            GameManager.Instance.RestartAmbientMusic();
        }

        // Clearing the current mission after EndMission means a second EndMission call would throw
        // on the null reference.
        _CurrentMission = null;

        IsOnMission = false;

        _SpawnedChunkMissions = false;
        _TimeSpentInChunk = 0; // Reset counter
    }

    private void SpawnMissions(int chunkX, int chunkY)
    {
        GeneratedMissions.Clear();
        MissionBuildingPositions.Clear();

        // Find buildings in chunk
        List<int> buildingIDs = new List<int>(); // List to make sure duplicate missions don't spawn off of the same building in different possible positions

        foreach (KeyValuePair<Vector3Int, BuildingsManager.BuildingTileInfo> entry in BuildingsManager.Instance.RoadBuildings) // Iterate through road buildings dictionary
        {
            // The chunk values are compared as grid coordinates, matching what Update passes in.
            if (entry.Value.ChunkX == chunkX && entry.Value.ChunkY == chunkY) // If this building is in the expected chunkX and chunkY
            {
                if (!buildingIDs.Contains(entry.Value.BuildingGameObject.GetInstanceID())) // If there isn't already a mission on this building
                {
                    buildingIDs.Add(entry.Value.BuildingGameObject.GetInstanceID()); // Add building instance ID to list
                    MissionBuildingPositions.Add(entry.Key); // Add building position to list
                }
            }
        }

        MissionBuildingPositions.Shuffle(); // So players don't keep on getting missions in the same places

        // Spawns at most MissionsPerChunk missions, fewer when the chunk has fewer buildings; keys
        // run "Mission 1", "Mission 2" and so on.
        for (int i = 0; i < ConfigurationManager.Instance.Missions.MissionsPerChunk; i++)
        {
            if (MissionBuildingPositions.Count >= (i + 1))
            {
                string key = "Mission " + (i + 1);
                Vector3Int missionPos = MissionBuildingPositions[i];
                // GenerateMission never calls Generate, so these missions are not yet generated
                // here.
                Mission mission = GenerateMission(missionPos);

                mission.SpawnMinimapIcon(key);
                GeneratedMissions[key] = mission;
            }
        }
    }

    private void DespawnMissions()
    {
        // Icons are removed by key before the dictionary is cleared, since the keys are the icon
        // IDs.
        foreach (string key in GeneratedMissions.Keys)
        {
            MinimapManager.Instance.RemoveIcon(key);
        }

        GeneratedMissions.Clear();
        MissionBuildingPositions.Clear();
    }

    private Mission GenerateMission(Vector3Int missionSpawnPos)
    {
        Mission ret = null;
        Randomizer.Regenerate();

        // Next upper bound is exclusive, so each of the three mission kinds is equally likely.
        switch (Randomizer.RNG.Next(0, 3))
        {
            case 0:
                ret = new TimeTrialMission(missionSpawnPos);
                break;
            case 1:
                ret = new CollectionMission(missionSpawnPos);
                break;
            case 2:
                ret = new WagerRaceMission(missionSpawnPos);
                break;
        }

        return ret;
    }

    private void Update()
    {
        if (IsOnMission && _CurrentMission != null) // If we're on the mission and the mission is real
        {
            _CurrentMission.Update(); // Update it
        }
        else if (!IsOnMission) // If we're not in a mission, we should spawn missions if we're in the same chunk for a given amount of time
        {
            // Get chunk player is in with world coordinates
            int chunkX = System.Convert.ToInt32(System.Math.Floor(GameManager.Instance.PlayerCarGameObject.transform.position.x / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize) * ConfigurationManager.Instance.Missions.MissionSpawnChunkSize);
            int chunkY = System.Convert.ToInt32(System.Math.Floor(GameManager.Instance.PlayerCarGameObject.transform.position.y / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize) * ConfigurationManager.Instance.Missions.MissionSpawnChunkSize);

            // Convert to chunk grid-relative coordinates
            int chunkGridX = chunkX / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize;
            int chunkGridY = chunkY / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize;

            // Any chunk change resets the timer and despawns, so missions only spawn after a
            // continuous stay in one chunk.
            if (chunkGridX == _PreviousChunkX && chunkGridY == _PreviousChunkY) // If we're in the same chunk as we were before
            {
                _TimeSpentInChunk += (UnityEngine.Time.deltaTime * 1000); // Increase time

                // _SpawnedChunkMissions stops missions respawning every frame after the delay has
                // passed.
                if (_TimeSpentInChunk >= ConfigurationManager.Instance.Missions.MissionSpawnChunkDelayTime && !_SpawnedChunkMissions) // If we've been in the chunk for long enough
                {
                    SpawnMissions(chunkGridX, chunkGridY); // Time to spawn missions (`chunkGridX` and `chunkGridY` are expected as parameters here)
                    _SpawnedChunkMissions = true;
                }
            }
            else // Otherwise, we're not in the same chunk as we were before, so despawn previously spawned missions
            {
                DespawnMissions(); // Despawn missions

                // Set chunk and seconds spent in chunk to default
                _TimeSpentInChunk = 0;
                _SpawnedChunkMissions = false;
            }

            // Stored every frame so the next frame compares against this chunk.
            _PreviousChunkX = chunkGridX;
            _PreviousChunkY = chunkGridY;
        }
    }
    #endregion
}
