/*
 * Drives one typed session through Commands and checks each step only by the text it prints: a
 * mission spawns, the car drives beside it, the interact key opens its menu and the start button
 * begins it. At reads one cell from the printed map. The building position parsed from the spawn
 * log ties the map, drive and chunk checks together.
 */
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// A typed session through host/Commands, read from what it prints.
/// </summary>
public class HostTests
{
    /// <summary>
    /// The character that the map command prints for a cell.
    /// </summary>
    private static char At(string map, int x, int y) => map.Split('\n').First(line => line.StartsWith($"{y,3} "))[4 + x];

    [Fact]
    public void TypedSession_SpawnsOpensAndStartsAMission()
    {
        TestGame.Start();
        var host = new Commands();
        Assert.Contains($"seed: abc123 ({TestGame.Seed})", host.Summary("abc123"));

        // A hundred frames is long enough for the chunk's missions to spawn; the regex takes the
        // building's coordinates from the log line.
        Match spawned = Regex.Match(host.Run("frames 100"), @"frame \d+: spawned Mission \d: \w+ at building (\d+),(\d+)");
        Assert.True(spawned.Success);
        int x = int.Parse(spawned.Groups[1].Value), y = int.Parse(spawned.Groups[2].Value);
        string map = host.Run("map");
        Assert.Equal('M', At(map, x, y));
        // The map marks the three garages with G.
        Assert.Equal(3, map.Count(c => c == 'G'));
        (int X, int Y) road = new[] { (x - 1, y), (x + 1, y), (x, y + 1), (x, y - 1) }.First(c => TestGame.Chunk(c.Item1, c.Item2) == TestGame.Chunk(x, y) && At(map, c.Item1, c.Item2) == '#');

        // The adjacent road must lie in the building's chunk, because leaving the chunk despawns
        // its missions.
        Assert.Contains($"car: cell {road.X},{road.Y}", host.Run($"drive {road.X} {road.Y}"));
        string opened = host.Run("press E");
        Assert.Contains("state: Paused", opened);
        Assert.Matches(@"text UICanvas/MissionInfoMenu/TitleText: (TIME TRIAL|COLLECTION|WAGER RACE)", opened);

        string started = host.Run("click UICanvas/MissionInfoMenu/StartButton");
        Assert.Contains("state: Playing", started);
        Assert.Matches(@"mission: (TimeTrial|Collection|WagerRace)", started);
        Assert.DoesNotContain("spawned Mission", host.Run("status"));
        Assert.Matches(@"text UICanvas/MissionsUI/\w+/HeaderFlyout/Timer: \d\d:\d\d\.\d", host.Run("frames 10"));
        // Once the mission has started the menu is hidden, so a second click on its button is
        // refused.
        Assert.Equal("error: no visible button at UICanvas/MissionInfoMenu/StartButton", host.Run("click UICanvas/MissionInfoMenu/StartButton"));
    }
}
