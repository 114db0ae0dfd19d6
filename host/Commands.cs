// Does the Unity player's part: runs frames and the player's typed commands, and tells what they changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The typed commands: frames N, drive X Y, press KEY, click PATH, status, map. Run returns the text to print.
/// </summary>
public class Commands
{
    private const float FrameTime = 1f / 30f;

    private static readonly string[] EventKeys = { "money", "state", "mission", "music" };

    /// <summary>
    /// False when the Preloader stopped the game (GameManager disabled, no city).
    /// </summary>
    public static bool Started => GameManager.Instance.enabled;

    /// <summary>
    /// Runs one command line and returns what it printed.
    /// </summary>
    public string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "frames":
                    return Step(() => { }, int.Parse(words[1]));
                case "drive":
                    GameObject car = GameManager.Instance.PlayerCarGameObject;
                    Vector3 centre = GameManager.Instance.RoadsTilemap.CellToWorld(new Vector3Int(int.Parse(words[1]), int.Parse(words[2]), 0)) + GameManager.Instance.RoadsTilemap.cellSize * 0.5f;
                    return Step(() => car.transform.position = new Vector3(centre.x, centre.y, car.transform.position.z), 1);
                case "press":
                    KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                    return Step(() => EngineLoop.PressKey(key), 1);
                case "click":
                    return Step(() => Click(words[1]), 1);
                case "status":
                    return string.Join("\n", Status());
                case "map":
                    return Map();
                default:
                    return "commands: frames N | drive X Y | press KEY | click PATH | status | map | quit";
            }
        }
        catch (Exception e)
        {
            // A typing mistake gives its message; anything else (a script's exception) its trace.
            return "error: " + (e is FormatException or IndexOutOfRangeException or ArgumentException or InvalidOperationException ? e.Message : e.ToString());
        }
    }

    /// <summary>
    /// The start summary: seed, city, streets, buildings, garages, the car, money and music.
    /// </summary>
    public string Summary(string seedText)
    {
        LSystemDrawer drawer = GameController.Instance.LSystem.Drawer;
        IEnumerable<string> garages = Object.FindObjectsOfType<GarageController>().Select(g => g.Type + " at " + Cell(g.transform.position));
        return $"seed: {seedText} ({GameController.Instance.CitySeed})\n" +
               $"city size: {drawer.CitySize.x} x {drawer.CitySize.y} cells, from {Cell(drawer.CityBottomLeftTilePosition)} to {Cell(drawer.CityTopRightTilePosition)}\n" +
               $"road cells: {drawer.RoadPositions.Distinct().Count()}\n" +
               $"streets: {StreetsManager.Instance.Streets.Values.Distinct().Count()}\n" +
               $"buildings: {Object.FindObjectsOfType<BuildingController>().Length}\n" +
               $"garages: {string.Join(", ", garages)}\n" +
               string.Join("\n", Status().Where(l => l.StartsWith("car:") || l.StartsWith("money:") || l.StartsWith("music:"))) +
               $"\ninteract key: {Constants.InteractKeyCode}";
    }

    /// <summary>
    /// Does an action, runs frames, and lists the status lines that changed (those that came or went on a frame
    /// first, with its number).
    /// </summary>
    private string Step(Action action, int frames)
    {
        List<string> start = Status(), previous = start;
        var output = new List<string>();
        action();
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Frame(FrameTime);
            List<string> current = Status();
            HashSet<string> previousKeys = previous.Select(Key).ToHashSet(), currentKeys = current.Select(Key).ToHashSet();
            output.AddRange(Diff(previous, current).Where(l => !previousKeys.Contains(Key(l)) || !currentKeys.Contains(Key(l)) || EventKeys.Contains(Key(l)))
                                                   .Select(l => $"frame {Time.frameCount}: {l}"));
            previous = current;
        }

        output.AddRange(Diff(start, Status()).Where(l => !output.Any(o => o.EndsWith(": " + l))));
        return output.Count > 0 ? string.Join("\n", output) : "(no change)";
    }

    private static IEnumerable<string> Diff(List<string> before, List<string> after)
    {
        return after.Except(before).Concat(before.Select(Key).Except(after.Select(Key)).Select(k => k + ": (gone)"));
    }

    private static string Key(string line) => line.Substring(0, line.IndexOf(": "));

    /// <summary>
    /// Clicks the Button at an object path whose first part is a root object's name.
    /// </summary>
    private static void Click(string path)
    {
        string[] parts = path.Split('/');
        GameObject target = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.parent == null && t.name == parts[0])?.gameObject;
        foreach (string part in parts.Skip(1))
        {
            target = target?.FindChild(part);
        }

        if (target == null || !target.activeInHierarchy || target.GetComponent<Button>() == null)
        {
            throw new ArgumentException("no visible button at " + path);
        }

        target.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Money, game state, mission, the car and its street, camera, minimap zoom and icons, music, spawned missions,
    /// the shown texts and buttons.
    /// </summary>
    private static List<string> Status()
    {
        GameManager game = GameManager.Instance;
        IEnumerable<string> missionUIs = game.MissionsUIGameObject.transform.GetAllChildren().Where(t => t.gameObject.activeSelf).Select(t => t.name);
        IEnumerable<string> music = AudioManager.Instance.GetComponents<AudioSource>().Where(s => s.clip != null)
                                                .Select(s => s.clip.name + (s.isPlaying ? " playing" : " stopped"));
        var lines = new List<string>
        {
            $"money: {game.Money}",
            $"state: {game.GameState}{(game.IsPaused ? ", paused" : "")}",
            $"mission: {(MissionsManager.Instance.IsOnMission ? string.Join(", ", missionUIs) : "none")}",
            $"car: cell {Cell(game.PlayerCarGameObject.transform.position)}, street \"{StreetsManager.Instance.GetCurrentStreetName()}\"",
            $"camera: {Camera.main.transform.position}",
            $"minimap zoom: {MinimapManager.Instance.Zoom:0.###}",
            $"music: {(music.Any() ? string.Join(", ", music) : "none")}"
        };
        lines.AddRange(MissionsManager.Instance.GeneratedMissions.Select(m => $"spawned {m.Key}: {m.Value.GetType().Name} at building {Cell(m.Value.MissionSpawnPosition)}"));
        lines.AddRange(game.MinimapGameObject.FindChild("Mask").FindChild("Icons").transform.GetAllChildren()
                           .Select(i => $"icon {i.name}: cell {Cell(i.GetComponent<MinimapIcon>().GetWorldPosition())}{(i.gameObject.activeSelf ? "" : " (hidden)")}"));
        lines.AddRange(Object.FindObjectsOfType<TMP_Text>().Where(t => t.text.Length > 0).Select(t => $"text {PathOf(t.transform)}: {t.text.TrimEnd().Replace("\n", "\n    ")}"));
        lines.Add("buttons: " + string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => PathOf(b.transform))));
        return lines;
    }

    /// <summary>
    /// The roads and buildings tilemaps, top row first: '@' the car, 'M' a mission building, 'G' a garage,
    /// 'B' a building, '#' a road, '.' anything else.
    /// </summary>
    private static string Map()
    {
        GameManager game = GameManager.Instance;
        Vector3Int origin = game.RoadsTilemap.origin, size = game.RoadsTilemap.size;
        Vector3Int car = game.RoadsTilemap.WorldToCell(game.PlayerCarGameObject.transform.position);
        var missions = MissionsManager.Instance.GeneratedMissions.Values.Select(m => m.MissionSpawnPosition).ToHashSet();
        var garages = Object.FindObjectsOfType<GarageController>().Select(g => game.BuildingsTilemap.WorldToCell(g.transform.position))
                            .Select(c => new Vector3Int(c.x, c.y, Constants.TilemapZPosition)).ToHashSet();
        var map = new StringBuilder();
        for (int digit = 10; digit >= 1; digit /= 10)
        {
            map.Append("    ").AppendLine(string.Concat(Enumerable.Range(origin.x, size.x).Select(x => (char)('0' + Math.Abs(x) / digit % 10))));
        }

        for (int y = origin.y + size.y - 1; y >= origin.y; y--)
        {
            map.Append($"{y,3} ");
            for (int x = origin.x; x < origin.x + size.x; x++)
            {
                var cell = new Vector3Int(x, y, Constants.TilemapZPosition);
                map.Append(cell == car ? '@' : missions.Contains(cell) ? 'M' : garages.Contains(cell) ? 'G'
                         : Tile(game.BuildingsTilemap, cell) == Constants.OccupiedBuildingTileID ? 'B'
                         : Tile(game.RoadsTilemap, cell).Contains("Road") ? '#' : '.');
            }

            map.AppendLine();
        }

        return map.ToString().TrimEnd();
    }

    private static string Tile(Tilemap tilemap, Vector3Int cell) => tilemap.GetTile(cell)?.name ?? "";

    private static string Cell(Vector3 world)
    {
        Vector3Int cell = GameManager.Instance.RoadsTilemap.WorldToCell(world);
        return cell.x + "," + cell.y;
    }

    private static string PathOf(Transform transform) => transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
}
