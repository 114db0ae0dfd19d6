/*
 * Tests that the game's start sequence loads every manager's data before generating the city, that
 * a broken or missing data file stops the start with a reported error and leaves the map empty,
 * and that a saved music volume reaches a later start. Each test calls TestGame.Start and then
 * inspects the shared singleton managers and static Preloader and Commands state that the start
 * leaves behind.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The Preloader loads every manager before the city is generated, stops the game on a broken data
/// file, and the settings last to the next start.
/// </summary>
public class StartTests
{
    [Fact]
    public void Start_LoadsEveryManagerThenGeneratesTheCity()
    {
        TestGame.Start();

        Assert.Empty(TestGame.Errors);
        Assert.Null(Preloader.ExceptionMessage);
        Assert.True(Commands.Started);
        // Money must come from the loaded player configuration, so configuration is read before
        // the game manager sets its starting values.
        Assert.Equal(ConfigurationManager.Instance.Player.StartingMoney, GameManager.Instance.Money);
        Assert.Equal(1f, AudioManager.Instance.GetMusicVolume());
        Assert.True(ColoursManager.Instance.ColourGroups.ContainsKey("Grass"));
        Assert.True(AudioManager.Instance.AudioGroups.ContainsKey("MissionsBGMGroup"));
        Assert.True(AudioManager.Instance.LoadedFiles.ContainsKey("CollectedSFX"));
        Assert.True(BuildingsManager.Instance.BuildingsInfo.Buildings.ContainsKey("HighEndGarage"));
        Assert.NotEmpty(StreetsManager.Instance.Streets);
        Assert.NotEmpty(TestGame.Roads);
    }

    [Theory]
    [InlineData("Configuration.xml", "<Configuration><Core>")]
    [InlineData("AudioFiles.xml", null)]
    [InlineData("Streets/Prefixes.txt", null)]
    public void Start_WithABrokenDataFile_ShowsTheFailureAndGeneratesNothing(string file, string content)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", file);
        // The original text is read first so that the finally block can restore it. This also
        // means the file must already exist for the test to run.
        string original = File.ReadAllText(path);
        try
        {
            // A null content case deletes the file to test a missing file; otherwise the file is
            // replaced with a broken fragment.
            if (content == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, content);
            }

            TestGame.Start();

            Assert.NotNull(Preloader.ExceptionMessage);
            // The failure message must also appear in the logged errors, not only on Preloader.
            Assert.Contains(TestGame.Errors, error => error.Contains(Preloader.ExceptionMessage));
            Assert.False(Commands.Started);
            Tilemap roads = GameManager.Instance.TilemapGridGameObject.FindChild("Roads").GetComponent<Tilemap>();
            // The scan runs over the Roads tilemap's size from the origin, and every cell in that
            // range must hold no tile.
            for (int x = 0; x < roads.size.x; x++)
            {
                for (int y = 0; y < roads.size.y; y++)
                {
                    Assert.Null(roads.GetTile(new Vector3Int(x, y, 0)));
                }
            }
        }
        finally
        {
            File.WriteAllText(path, original);
        }
    }

    [Fact]
    public void MusicVolume_SavedWithOverwrite_IsReadBackByTheNextStart()
    {
        // Start returns a data path that a later start can be given again.
        string saved = TestGame.Start();
        AudioManager.Instance.SetMusicVolume(0.25f, true);
        AudioManager.Instance.SetMusicVolume(0.75f);
        Assert.Equal(0.75f, AudioManager.Instance.GetMusicVolume());

        TestGame.Start();
        // A fresh start without that path still reads 1, so the saved value stays with its own
        // data path.
        Assert.Equal(1f, AudioManager.Instance.GetMusicVolume());

        TestGame.Start(dataPath: saved);
        // Only the value set with true, 0.25, is read back. The later 0.75 was set without that
        // flag and is not.
        Assert.Equal(0.25f, AudioManager.Instance.GetMusicVolume());
    }
}
