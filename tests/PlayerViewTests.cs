/*
 * Starts the game, moves the car with the TestGame helpers and checks what follows the car: the
 * camera position, the street name, the minimap's zoom and scrolling, the player's icon, and the
 * message box queue. Read-only helpers give the car's position, the player's minimap icon and the
 * tile name at a cell. StreetAt moves the car before it asks for the street name, so each lookup
 * reflects that cell. The message box test makes minimap creation fail by moving a resource file
 * away, and it moves the file back before any assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the player sees around the car: camera, street name, minimap, message box, and another car.
/// </summary>
public class PlayerViewTests
{
    private const string Buttons = "MessageBoxContent/MessageBox/BackgroundPanelGrey/Buttons/";

    private static Vector3 Car => GameManager.Instance.PlayerCarGameObject.transform.position;

    private static MinimapIcon PlayerIcon => TestGame.UI("Minimap/Mask/Icons/" + Constants.PlayerCarIconName).GetComponent<MinimapIcon>();

    private static readonly Vector3Int Right = new Vector3Int(1, 0, 0), Up = new Vector3Int(0, 1, 0);

    /// <summary>
    /// An empty cell gives an empty string, so comparisons need no null check.
    /// </summary>
    private static string TileAt(Vector3Int cell) => GameManager.Instance.RoadsTilemap.GetTile(cell)?.name ?? "";

    private static string StreetAt(Vector3Int cell)
    {
        TestGame.Drive(cell);
        return StreetsManager.Instance.GetCurrentStreetName();
    }

    [Fact]
    public void Camera_FollowsTheCar_AndStopsAtTheCitysLeftEdge()
    {
        TestGame.Start();
        Vector3Int road = TestGame.Roads.First(cell => cell != TestGame.CarCell);
        float z = ConfigurationManager.Instance.Core.CameraZPosition;

        TestGame.Drive(road);
        // While the car is on a road, the camera sits at the car's x and y, at the configured z.
        Assert.Equal(new Vector3(Car.x, Car.y, z), Camera.main.transform.position);

        // Column 2 is left of where the camera may go, so the camera stops at the city's top-left
        // tile x while it still follows y.
        TestGame.Drive(new Vector3Int(2, road.y, 0));
        Assert.Equal(new Vector3(GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.x, Car.y, z), Camera.main.transform.position);
    }

    [Fact]
    public void StreetName_IsTheRunsNameOnStraightRoads_AndEmptyOnJunctionsAndOffRoad()
    {
        TestGame.Start();
        // Finds a straight cell whose next cell in the same direction is the same piece, so both
        // cells belong to one run.
        Vector3Int first = TestGame.Roads.First(cell => TileAt(cell) == Constants.HorizontalRoadTileID && TileAt(cell + Right) == TileAt(cell)
                                                      || TileAt(cell) == Constants.VerticalRoadTileID && TileAt(cell + Up) == TileAt(cell));
        Vector3Int second = TileAt(first) == Constants.HorizontalRoadTileID ? first + Right : first + Up;

        string street = StreetAt(first);
        Assert.Equal(StreetsManager.Instance.Streets[first], street);
        Assert.NotEmpty(street);
        Assert.Equal(street, StreetAt(second));
        // A junction gives an empty name, as does (2, 2, 0), which is off the roads.
        Assert.Empty(StreetAt(TestGame.Roads.First(cell => TileAt(cell).Contains("Junction"))));
        Assert.Empty(StreetAt(new Vector3Int(2, 2, 0)));

        // Each name joins a prefix and a suffix from the files; the last lines are drawn too.
        string[] Lines(string file) => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Streets", file + ".txt"));
        string[] prefixes = Lines("Prefixes"), suffixes = Lines("Suffixes");
        var names = StreetsManager.Instance.Streets.Values.Distinct().ToList();
        // Every name must be some prefix, a space, then some suffix.
        Assert.All(names, name => Assert.Contains(name, prefixes.SelectMany(prefix => suffixes.Select(suffix => prefix + " " + suffix))));
        // Names built from the last prefix and the last suffix show that the random draw reaches
        // the final line of each file.
        Assert.Contains(names, name => name.StartsWith(prefixes.Last() + " "));
        Assert.Contains(names, name => name.EndsWith(" " + suffixes.Last()));
    }

    [Fact]
    public void Minimap_ZZoomsOutOverTheAnimationTimeAndBackIn_AndThePlayerIconFollowsTheCar()
    {
        TestGame.Start();
        ConfigurationManager.MinimapConfiguration minimap = ConfigurationManager.Instance.Minimap;
        // The zoom time in milliseconds, as frames at 30 a second.
        int frames = (int)(minimap.ZoomAnimationTime * 30 / 1000);

        TestGame.Run("press Z");
        // Right after the press the zoom lies strictly between the two levels, so it animates
        // rather than jumps.
        Assert.InRange(MinimapManager.Instance.Zoom, minimap.ZoomedIn + 0.001f, minimap.ZoomedOut - 0.001f);
        TestGame.Frames(frames);
        Assert.Equal(minimap.ZoomedOut, MinimapManager.Instance.Zoom, 3);
        TestGame.Run("press Z");
        TestGame.Frames(frames);
        Assert.Equal(minimap.ZoomedIn, MinimapManager.Instance.Zoom, 3);

        // The map image slides under the player icon, which stays at the minimap's centre.
        RawImage map = TestGame.UI("Minimap/Mask/MinimapImage").GetComponent<RawImage>();
        float left = map.uvRect.x;
        TestGame.Drive(TestGame.Roads.First(cell => cell.x > TestGame.CarCell.x));
        // Driving to a road further right must shift the map image's UV rect to the right.
        Assert.True(map.uvRect.x > left);
        Assert.Equal((Vector2)Car, PlayerIcon.GetWorldPosition());
        Assert.Equal(Vector2.zero, PlayerIcon.RectTransform.anchoredPosition);
    }

    [Fact]
    public void MessageBox_ShownWhenTheMinimapFails_AndItsButtonsReturnTheClickedIndex()
    {
        string texture = Path.Combine(AppContext.BaseDirectory, "Resources", "MainCameraRenderTexture.renderTexture");
        // With the render texture moved away, minimap creation fails during Start; finally moves
        // the file back even if Start throws.
        File.Move(texture, texture + ".moved");
        try
        {
            TestGame.Start();
        }
        finally
        {
            File.Move(texture + ".moved", texture);
        }

        Assert.True(MessageBoxManager.Instance.IsShowingMessageBox);
        Assert.False(GameManager.Instance.MinimapGameObject.activeSelf);
        Assert.Equal("Mini-Map Creation Failed!", TestGame.Text("MessageBoxContent/MessageBox/BackgroundPanelOrange/TitleText"));
        Assert.StartsWith("Failed to create mini-map!", TestGame.Text("MessageBoxContent/MessageBox/BackgroundPanelGrey/MessageText"));
        Assert.Equal("OK", TestGame.Text(Buttons + "CentreButton/Text"));
        // The one-button box uses only the centre slot.
        Assert.False(TestGame.UI(Buttons + "LeftButton").activeSelf || TestGame.UI(Buttons + "RightButton").activeSelf);
        TestGame.Click(Buttons + "CentreButton");
        Assert.False(MessageBoxManager.Instance.IsShowingMessageBox);
        Assert.False(TestGame.UI("MessageBoxContent").activeSelf);

        int ClickOf(List<string> buttons, string slot)
        {
            Task<int> shown = MessageBoxManager.Instance.Show("Title", "Text", buttons);
            // The visible buttons, read from left to right, must show the labels in order: two
            // labels use the left and right slots, and three use all of them.
            Assert.Equal(buttons, new[] { "LeftButton", "CentreButton", "RightButton" }.Where(b => TestGame.UI(Buttons + b).activeSelf).Select(b => TestGame.Text(Buttons + b + "/Text")));
            TestGame.Click(Buttons + slot);
            return shown.Result;
        }

        // The result is an index into the label list: No in the right slot is 1, and Load in the
        // centre slot is 1.
        Assert.Equal(1, ClickOf(new List<string> { "Yes", "No" }, "RightButton"));
        Assert.Equal(1, ClickOf(new List<string> { "Save", "Load", "Quit" }, "CentreButton"));

        // A second Show waits until the first box closes, then shows its own.
        Task<int> first = MessageBoxManager.Instance.Show("First", "Text");
        Task<int> second = MessageBoxManager.Instance.Show("Second", "Text", new List<string> { "Yes", "No" });
        TestGame.Click(Buttons + "CentreButton");
        // Closing the first box completes its task with 0, the index of its only button.
        Assert.True(first.Wait(1000));
        Assert.Equal(0, first.Result);
        // The second box appears only after the first one closes, so the test waits up to a second
        // for its right button.
        Assert.True(SpinWait.SpinUntil(() => TestGame.UI(Buttons + "RightButton").activeSelf, 1000));
        Assert.Equal("Second", TestGame.Text("MessageBoxContent/MessageBox/BackgroundPanelOrange/TitleText"));
        TestGame.Click(Buttons + "RightButton");
        Assert.Equal(1, second.Result);
    }

    [Fact]
    public void SetPlayerCar_NewCarTakesTheOldOnesPlace_AndThePlayerIconFollowsIt()
    {
        TestGame.Start();
        GameObject old = GameManager.Instance.PlayerCarGameObject;
        TestGame.Drive(TestGame.Roads.First(cell => cell != TestGame.CarCell));
        // A distinctive rotation and a position away from the start show that the new car takes
        // the old car's place.
        old.transform.eulerAngles = new Vector3(0f, 0f, 90f);
        Vector3 position = old.transform.position;

        GameManager.Instance.SetPlayerCar(CarsManager.Instance.LowEndCars.Last());
        TestGame.Frames(1);

        GameObject car = GameManager.Instance.PlayerCarGameObject;
        // Unity's overloaded == reports a destroyed object as null, so this shows that the old car
        // was destroyed.
        Assert.True(old == null);
        Assert.True(car.activeSelf);
        Assert.Equal((position, new Vector3(0f, 0f, 90f)), (car.transform.position, car.transform.eulerAngles));
        Assert.Same(car, PlayerIcon.ReferenceGameObject);
        TestGame.Drive(new Vector3Int(2, 2, 0));
        Assert.Equal((Vector2)car.transform.position, PlayerIcon.GetWorldPosition());
    }
}
