using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared setup: starts the game from a seed in a fresh settings folder, and drives it through host/Commands.
/// </summary>
public static class TestGame
{
    public const int Seed = 11256099; // "abc123"

    public static readonly List<string> Errors = new List<string>();

    private static readonly Commands Host = new Commands();

    static TestGame()
    {
        Debug.Logged += (type, text) =>
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                Errors.Add(text);
            }
        };
    }

    /// <summary>
    /// Builds the scene and runs Awake/Start, with settings kept in dataPath (a new temp folder when null).
    /// </summary>
    public static string Start(int seed = Seed, string dataPath = null)
    {
        dataPath ??= Directory.CreateTempSubdirectory("game-tests").FullName;
        Application.SetPersistentDataPath(dataPath);
        Errors.Clear();
        SceneBuilder.Build(seed);
        EngineLoop.Play();
        return dataPath;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Frame(1f / 30f);
        }
    }

    /// <summary>
    /// Runs a host command and fails on its error output.
    /// </summary>
    public static string Run(string line)
    {
        string output = Host.Run(line);
        Assert.DoesNotContain("error:", output);
        return output;
    }

    public static void Drive(Vector3Int cell) => Run($"drive {cell.x} {cell.y}");

    public static void Click(string path) => Run("click UICanvas/" + path);

    public static HashSet<Vector3Int> Roads => GameController.Instance.LSystem.Drawer.RoadPositions.ToHashSet();

    public static Vector3Int CarCell
    {
        get
        {
            Vector3Int cell = GameManager.Instance.RoadsTilemap.WorldToCell(GameManager.Instance.PlayerCarGameObject.transform.position);
            return new Vector3Int(cell.x, cell.y, 0);
        }
    }

    /// <summary>
    /// The mission spawn chunk of a cell, as one number.
    /// </summary>
    public static int Chunk(Vector3Int cell) => Chunk(cell.x, cell.y);

    public static int Chunk(int x, int y) => x / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize * 1000 + y / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize;

    public static Vector3Int[] Neighbours(Vector3Int c) =>
        new[] { new Vector3Int(c.x - 1, c.y, c.z), new Vector3Int(c.x + 1, c.y, c.z), new Vector3Int(c.x, c.y + 1, c.z), new Vector3Int(c.x, c.y - 1, c.z) };

    /// <summary>
    /// Stays in one chunk after another until a mission of type T spawns there, then drives to the road cell
    /// beside its building (in the same chunk). Returns the mission.
    /// </summary>
    public static T FindMission<T>() where T : Mission
    {
        foreach (Vector3Int road in Roads.GroupBy(Chunk).Select(g => g.First()))
        {
            Drive(road);
            Frames(100);
            foreach (T mission in MissionsManager.Instance.GeneratedMissions.Values.OfType<T>())
            {
                Vector3Int building = mission.MissionSpawnPosition;
                foreach (Vector3Int next in Neighbours(building).Where(n => Roads.Contains(n) && Chunk(n) == Chunk(building)))
                {
                    Drive(next);
                    return mission;
                }
            }
        }

        throw new Xunit.Sdk.XunitException("no " + typeof(T).Name + " spawned");
    }

    /// <summary>
    /// Opens the mission through MissionsManager, clicks the menu's buttons, then its StartButton.
    /// </summary>
    public static void StartThroughMenu(Mission mission, params string[] buttons)
    {
        MissionsManager.Instance.ShowMission(mission);
        foreach (string button in buttons.Append("StartButton"))
        {
            Click("MissionInfoMenu/" + button);
        }

        Assert.True(MissionsManager.Instance.IsOnMission);
    }

    /// <summary>
    /// The object at a path under the UI canvas, e.g. "MissionInfoMenu/InfoText".
    /// </summary>
    public static GameObject UI(string path) => path.Split('/').Aggregate(GameManager.Instance.UICanvasGameObject, (go, name) => go.FindChild(name));

    public static string Text(string path) => UI(path).GetComponent<TMP_Text>().text;
}
