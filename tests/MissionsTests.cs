/*
 * Plays each mission type to its end through the menu and driving helpers, checking money,
 * on-screen text and music at each step. Timings are counted in frames at 30 a second: millisecond
 * durations become frames through × 30 / 1000, and the second-based DisplayTime through × 30.
 * AssertOverlayThenAmbientMusic is the shared tail of every finished mission: it checks the
 * results overlay, waits out its display time and confirms that the ambient track is back. Each
 * test records the ambient track and the money before the mission so it can compare them
 * afterwards.
 */
using System.Linq;
using UnityEngine;
using static Constants;

/// <summary>
/// Missions spawned in the player's chunk, opened and started through the MissionInfoMenu, driven to
/// their end, and the results overlay and menu.
/// </summary>
public class MissionsTests
{
    private const string Timer = "HeaderFlyout/Timer";

    /// <summary>
    /// Checks the overlay that a mission's end shows, then that after its DisplayTime it hides and the ambient
    /// music plays again.
    /// </summary>
    private static void AssertOverlayThenAmbientMusic(AudioFile ambient, string title, string reward)
    {
        // It must be called after the mission has ended and while the mission track is still
        // playing.
        Assert.False(MissionsManager.Instance.IsOnMission);
        Assert.Equal(title, TestGame.Text("MissionResultsOverlay/Panel/TitleText"));
        Assert.Equal(reward, TestGame.Text("MissionResultsOverlay/Panel/RewardText"));
        Assert.NotSame(ambient, GameManager.Instance.CurrentMusicFile);

        // Waits two frames past the display time so the hide and the music switch have happened; a
        // DisplayTime of 3 waits 92 frames.
        TestGame.Frames((int)(GameManager.Instance.MissionResultsOverlayController.DisplayTime * 30) + 2);

        Assert.False(TestGame.UI("MissionResultsOverlay/Panel").activeSelf);
        Assert.Same(ambient, GameManager.Instance.CurrentMusicFile);
        // An AudioSource must actually be playing the ambient clip, not merely have it set as the
        // current file.
        Assert.Contains(AudioManager.Instance.GetComponents<AudioSource>(), source => source.clip == ambient.Clip && source.isPlaying);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void TimeTrial_DestinationReachedInTime_PaysItsReward()
    {
        TestGame.Start();
        AudioFile ambient = GameManager.Instance.CurrentMusicFile;
        var mission = TestGame.FindMission<TimeTrialMission>();
        int money = GameManager.Instance.Money;
        // An icon flagged to show only during a mission stays hidden for a frame of free play,
        // then shows once the mission starts.
        MinimapManager.Instance.AddIcon(mission.Destination, "InMissionIcon", Color.white, Vector2.one, (int)MinimapIconFlags.ShowOnlyWhenInMission);
        TestGame.Frames(1);
        Assert.False(TestGame.UI("Minimap/Mask/Icons/InMissionIcon").activeSelf);

        TestGame.StartThroughMenu(mission, "MediumButton");
        Assert.True(TestGame.UI("Minimap/Mask/Icons/InMissionIcon").activeSelf);
        Assert.Equal(MissionDifficulties.Medium, mission.SelectedDifficulty);
        Assert.True(TestGame.UI("MissionsUI/TimeTrial").activeSelf);
        Assert.Contains(GameManager.Instance.CurrentMusicFile, AudioManager.Instance.AudioGroups["MissionsBGMGroup"].Files.Values);
        TestGame.Drive(mission.Destination);

        int reward = mission.DifficultyData[MissionDifficulties.Medium].Money;
        Assert.Equal(money + reward, GameManager.Instance.Money);
        AssertOverlayThenAmbientMusic(ambient, "MISSION PASSED", "+$" + reward);
    }

    [Fact]
    public void Collection_CountsItemsAsTheCarReachesThem_AndPaysWhenAllAreIn()
    {
        TestGame.Start();
        AudioFile ambient = GameManager.Instance.CurrentMusicFile;
        var mission = TestGame.FindMission<CollectionMission>();
        int money = GameManager.Instance.Money;

        TestGame.StartThroughMenu(mission);
        // Items may share a position, so one drive can collect several of them; reached holds the
        // distinct positions in first-seen order.
        var items = mission.DifficultyData[MissionDifficulties.Easy].ItemPositions.ToList();
        int reward = mission.DifficultyData[MissionDifficulties.Easy].Money;
        var reached = items.Distinct().ToList();
        // The last position is driven to separately because reaching it ends the mission.
        foreach (Vector3Int item in reached.Take(reached.Count - 1))
        {
            TestGame.Drive(item);
            // The items collected so far are those whose position comes no later in reached than
            // this one; for items [a, b, a], the drive to a shows 2 / 3.
            int collected = items.Count(i => reached.IndexOf(i) <= reached.IndexOf(item));
            Assert.Equal($"ITEMS: {collected} / {items.Count}", TestGame.Text("MissionsUI/Collection/ItemsFlyout/ItemsText"));
            Assert.Equal(money, GameManager.Instance.Money);
        }

        TestGame.Drive(reached.Last());

        Assert.Equal(money + reward, GameManager.Instance.Money);
        AssertOverlayThenAmbientMusic(ambient, "MISSION PASSED", "+$" + reward);
    }

    [Fact]
    public void WagerRace_TakesTheWagerAtTheStart_AndPaysTheReturnsOnArrival()
    {
        TestGame.Start();
        AudioFile ambient = GameManager.Instance.CurrentMusicFile;
        var mission = TestGame.FindMission<WagerRaceMission>();
        int money = GameManager.Instance.Money;

        // Twenty steps up hold the wager at the difficulty's maximum.
        TestGame.StartThroughMenu(mission, new[] { "MediumButton" }.Concat(Enumerable.Repeat("WagerUpButton", 20)).ToArray());
        WagerRaceMission.WagerRaceDifficultyData data = mission.DifficultyData[MissionDifficulties.Medium];
        // The cast truncates toward zero; a maximum of 100 at odds of 1.55 gives returns of 155.
        int returns = (int)(data.MaxWager * data.OddsMultiplier);
        Assert.Equal((data.MaxWager, returns), (mission.Wager, mission.Returns));
        Assert.Equal(money - data.MaxWager, GameManager.Instance.Money);
        Assert.Equal("WAGER: $" + data.MaxWager, TestGame.Text("MissionsUI/WagerRace/WagerFlyout/WagerText"));

        TestGame.Drive(mission.Destination);

        // The wager left at the start and the full returns come back on arrival, so the net gain
        // is returns minus wager, while the overlay shows only the returns.
        Assert.Equal(money - data.MaxWager + returns, GameManager.Instance.Money);
        AssertOverlayThenAmbientMusic(ambient, "MISSION PASSED", "+$" + returns);
    }

    [Fact]
    public void TimeTrial_TimerRunsOut_FailsWithNoReward()
    {
        TestGame.Start();
        AudioFile ambient = GameManager.Instance.CurrentMusicFile;
        var mission = TestGame.FindMission<TimeTrialMission>();
        int money = GameManager.Instance.Money;
        TestGame.StartThroughMenu(mission, "HardButton");
        // The Hard time limit in milliseconds, as frames; 20000 ms gives 600.
        int frames = mission.DifficultyData[MissionDifficulties.Hard].Time * 30 / 1000;

        // Just under a second left: the one-second alarm shows.
        TestGame.Frames(frames - 29);
        Assert.True(MissionsManager.Instance.IsOnMission);
        // Red markup and the ! mark the last second; 29 frames are about 0.97 s, which shows
        // truncated as 00:00.9.
        Assert.Equal("<color=red>00:00.9 !</color>", TestGame.Text("MissionsUI/TimeTrial/" + Timer));

        // 31 more frames run two past the limit, so the timer has expired.
        TestGame.Frames(31);

        Assert.Equal(money, GameManager.Instance.Money);
        // After the failure the timer text no longer carries the red colour markup.
        Assert.DoesNotContain("color", TestGame.Text("MissionsUI/TimeTrial/" + Timer));
        AssertOverlayThenAmbientMusic(ambient, "MISSION FAILED", "");
    }

    [Fact]
    public void Chunk_StayingSpawnsMissionsWithIcons_LeavingDespawnsThem()
    {
        TestGame.Start();
        int chunk = TestGame.Chunk(TestGame.CarCell);
        var icons = GameManager.Instance.MinimapGameObject.FindChild("Mask").FindChild("Icons").transform;

        // There are no missions after 80 frames in the chunk but some by 100, so spawning needs a
        // stay of between 80 and 100 frames.
        TestGame.Frames(80);
        Assert.Empty(MissionsManager.Instance.GeneratedMissions);
        TestGame.Frames(20);

        var missions = MissionsManager.Instance.GeneratedMissions.ToList();
        Assert.InRange(missions.Count, 1, ConfigurationManager.Instance.Missions.MissionsPerChunk);
        Assert.All(missions, mission =>
        {
            // Every mission must spawn in the player's chunk, at a road-facing building, with a
            // minimap icon named after its key.
            Assert.Equal(chunk, TestGame.Chunk(mission.Value.MissionSpawnPosition));
            Assert.True(BuildingsManager.Instance.RoadBuildings.ContainsKey(mission.Value.MissionSpawnPosition));
            Assert.Contains(icons.GetAllChildren(), icon => icon.name == mission.Key);
        });

        // Driving to any road outside the chunk must despawn its missions and remove their icons.
        TestGame.Drive(TestGame.Roads.First(road => TestGame.Chunk(road) != chunk));

        Assert.Empty(MissionsManager.Instance.GeneratedMissions);
        Assert.DoesNotContain(icons.GetAllChildren(), icon => missions.Any(mission => mission.Key == icon.name));
    }

    [Fact]
    public void InteractKey_AtAMissionBuilding_OpensTheMenuOnce()
    {
        TestGame.Start();
        TestGame.FindMission<Mission>();
        GameObject menu = TestGame.UI("MissionInfoMenu");

        EngineLoop.PressKey(InteractKeyCode);
        TestGame.Frames(1);
        Assert.True(menu.activeSelf);
        Assert.Equal(GameState.Paused, GameManager.Instance.GameState);
        // The menu opens on Easy, marked by the > in front of it.
        Assert.StartsWith("> EASY", TestGame.Text("MissionInfoMenu/InfoText"));

        TestGame.Click("MissionInfoMenu/HardButton");
        string info = TestGame.Text("MissionInfoMenu/InfoText");
        // A second interact press while the menu is open must not reopen or reset it, so the Hard
        // selection stays.
        EngineLoop.PressKey(InteractKeyCode);
        TestGame.Frames(1);
        Assert.Equal(info, TestGame.Text("MissionInfoMenu/InfoText"));
        Assert.Contains("> HARD", info);

        TestGame.Click("MissionInfoMenu/CancelButton");
        Assert.False(menu.activeSelf);
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Assert.False(MissionsManager.Instance.IsOnMission);
    }

    [Fact]
    public void ResultsMenu_Show_PausesAndThePassedPanelsOKCreditsAndResumes()
    {
        TestGame.Start();
        var mission = TestGame.FindMission<CollectionMission>();
        TestGame.StartThroughMenu(mission);
        int money = GameManager.Instance.Money, reward = mission.DifficultyData[MissionDifficulties.Easy].Money;
        const string panel = "MissionResultsMenu/MissionResultsUI/CollectionPassedMenu/PassedUI/Panel/";

        // Shows the passed results for the running mission directly, without driving it to its
        // end.
        GameManager.Instance.MissionResultsMenu.Show(mission, true);
        string timer = TestGame.Text("MissionsUI/Collection/" + Timer);
        // With timeScale at 0, 30 frames must not advance the mission timer.
        TestGame.Frames(30);

        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameManager.Instance.IsPaused);
        Assert.Equal(timer, TestGame.Text("MissionsUI/Collection/" + Timer));
        Assert.Equal("MONEY: $" + reward, TestGame.Text(panel + "RewardText"));

        // The reward is paid only on OK, which also restores timeScale and hides the menu.
        TestGame.Click(panel + "OKButton");

        Assert.Equal(money + reward, GameManager.Instance.Money);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameManager.Instance.IsPaused);
        Assert.False(TestGame.UI("MissionResultsMenu/MissionResultsUI").activeSelf);
    }

    [Fact]
    public void IncrementMoney_KeepsMoneyWithinTheCaps()
    {
        TestGame.Start();
        GameManager game = GameManager.Instance;
        ConfigurationManager.PlayerConfiguration player = ConfigurationManager.Instance.Player;

        // This assumes that StartingMoney + 250 is below the high cap; adding the whole cap then
        // clamps to it, and taking off twice the cap clamps to the low cap.
        game.IncrementMoney(250);
        Assert.Equal(player.StartingMoney + 250, game.Money);
        game.IncrementMoney(player.HighMoneyCap);
        Assert.Equal(player.HighMoneyCap, game.Money);
        game.IncrementMoney(-2 * player.HighMoneyCap);
        Assert.Equal(player.LowMoneyCap, game.Money);
    }
}
