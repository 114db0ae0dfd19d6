// Does the Unity player's part: builds the game's scene in code, as the editor holds it, and registers its prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LSystemGeneration;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Builds the scene and the prefabs the scripts load or copy; the host and the tests share it.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Eleven road model names; each is built as a blank model under "Models/Roads/&lt;name&gt;" in
    /// Build.
    /// </summary>
    private static readonly string[] RoadModels =
    {
        "horRoad", "verRoad", "topLeftCornerRoad", "topRightCornerRoad", "bottomLeftCornerRoad", "bottomRightCornerRoad",
        "topJunctionRoad", "bottomJunctionRoad", "leftJunctionRoad", "rightJunctionRoad", "centreJunctionRoad"
    };

    private static readonly Type[] ResultPanels =
    {
        typeof(TimeTrialPassedMenu), typeof(TimeTrialFailedMenu), typeof(CollectionPassedMenu),
        typeof(CollectionFailedMenu), typeof(WagerRacePassedMenu), typeof(WagerRaceFailedMenu)
    };

    /// <summary>
    /// Every on-screen text is a TextMeshProUGUI component.
    /// </summary>
    private static readonly Type Text = typeof(TextMeshProUGUI);

    /// <summary>
    /// The seed as the player types it: its letters and digits, or a random seed when it has none.
    /// </summary>
    public static string SeedText(string typed)
    {
        // Keeps only ASCII letters and digits, and treats null as empty; for example "ab-12 c"
        // becomes "ab12c". Program then turns the result into the integer city seed.
        string seed = new string((typed ?? "").Where(char.IsAsciiLetterOrDigit).ToArray());
        // A typed seed with no letters or digits, or no seed at all, gets a random one, so Summary
        // always has seed text to print.
        return seed.Length > 0 ? seed : Utilities.GenerateRandomCitySeed();
    }

    /// <summary>
    /// Forgets the previous scene, then creates the prefabs and every scene object with its fields set.
    /// </summary>
    public static void Build(int citySeed)
    {
        // Runs first, before any object is created. The made dictionary below belongs to this
        // call, so paths are shared only within one Build.
        EngineLoop.Reset();
        var made = new Dictionary<string, GameObject>();

        // Creates (once) the object at a path such as "UICanvas/Minimap/Mask", its parents first, and adds components.
        GameObject Make(string path, params Type[] components)
        {
            // Looks the path up first, so asking for "UICanvas" after "UICanvas/Minimap" returns
            // the same object instead of a duplicate.
            if (!made.TryGetValue(path, out GameObject go))
            {
                int slash = path.LastIndexOf('/');
                // The name is the text after the last slash. For "UICanvas/Minimap/Mask" that is
                // "Mask", and its parent "UICanvas/Minimap" is made, or found, recursively.
                go = made[path] = new GameObject(path.Substring(slash + 1));
                // A path with no slash gives -1 here, so it becomes a root object with no parent.
                if (slash > 0)
                {
                    go.transform.SetParent(Make(path.Substring(0, slash)).transform, false);
                }
            }

            foreach (Type type in components)
            {
                go.AddComponent(type);
            }

            return go;
        }

        GameObject Hidden(string path, params Type[] components)
        {
            GameObject go = Make(path, components);
            // Deactivated after its components are added. Children made under it later sit in an
            // inactive hierarchy, so Commands.Click refuses their buttons until the game activates
            // this object.
            go.SetActive(false);
            return go;
        }

        // The game controller, its L-system and the prefabs it hands out.
        GameController controller = Make("GameController", typeof(GameController), typeof(LSystem), typeof(CityDrawer)).GetComponent<GameController>();
        controller.CitySeed = citySeed;
        // The x offset comes from the seed itself and the y offset from the seed with its last
        // three digits dropped, for example 123456 gives 123, each passed through Utilities.Wrap
        // with 1000.
        controller.PerlinOffset = new Vector2Int(Utilities.Wrap(citySeed, 1000), Utilities.Wrap(citySeed / 1000, 1000));
        controller.CityDensity = 50;
        controller.LSystem = controller.GetComponent<LSystem>();
        // CityDrawer restores the saved state at each ']', so each "[F]" starts from the centre
        // cell, and each '+' turns the heading 90 degrees left. The four arms therefore leave in
        // four directions.
        controller.LSystem.Axiom = "[F]+[F]+[F]+[F]";
        // Six results for 'F', so Rule sets SelectRandomResult.
        controller.LSystem.Rules = new[] { Rule('F', "F[+F]F", "F[-F]F", "F[+F][-F]F", "FF", "F+F", "F-F") };
        controller.LSystem.IterationsClamp = 3;
        controller.LSystem.Drawer = controller.GetComponent<CityDrawer>();

        // A plain object; CarsManager.RegenerateCars copies it three times into inactive car
        // templates.
        controller.CarPrefab = new GameObject("Car", typeof(CarController), typeof(BoxCollider2D), typeof(Rigidbody2D));
        controller.CarPrefab.GetComponent<CarController>().MaxSpeed = 10;
        EngineLoop.MakeAsset(controller.CarPrefab);
        controller.GarageBuildingPrefab = Building("GarageBuilding", typeof(GarageController));
        controller.DecorativeBuildingPrefab = Building("DecorativeBuilding", typeof(BuildingController), typeof(BoxCollider2D));
        // A trigger a little larger than the cell, so a car on an adjoining road cell overlaps it.
        controller.DecorativeBuildingPrefab.GetComponent<BoxCollider2D>().isTrigger = true;
        controller.DecorativeBuildingPrefab.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        controller.MinimapIconPrefab = new GameObject("MinimapIcon", typeof(RectTransform), typeof(Image), typeof(MinimapIcon));
        EngineLoop.MakeAsset(controller.MinimapIconPrefab);

        foreach (string road in RoadModels)
        {
            GameObject model = Model(road);
            foreach (string side in new[] { "Right", "Left", "Top", "Bottom" })
            {
                // Each road model gets four dead-end children, all inactive.
                Child(model, "RoadDeadEnd" + side).SetActive(false);
            }

            Resources.RegisterPrefab("Models/Roads/" + road, model);
        }

        // If the data file is missing or not a TextAsset, the text is empty, nothing matches and
        // no building models are registered.
        string buildingsInfo = (Resources.Load("Buildings/BuildingsInfo") as TextAsset)?.text ?? "";
        // Each quoted Path attribute becomes a blank model registered under "Buildings/" plus that
        // value.
        foreach (Match path in Regex.Matches(buildingsInfo, "Path=\"([^\"]+)\""))
        {
            Resources.RegisterPrefab("Buildings/" + path.Groups[1].Value, Model(path.Groups[1].Value));
        }

        // The preloader and the managers.
        Make("Preloader", typeof(Preloader));
        // Seven managers, each on its own root object named after its type.
        foreach (Type manager in new[] { typeof(AudioManager), typeof(BuildingsManager), typeof(MessageBoxManager), typeof(MinimapManager),
                                         typeof(MissionsManager), typeof(StreetsManager), typeof(CarsManager) })
        {
            Make(manager.Name, manager);
        }

        // The tag is what lets Camera.main, read by Commands.Status, find this camera.
        Make("Main Camera", typeof(Camera), typeof(PixelPerfectCamera)).tag = "MainCamera";

        // The tilemap grid.
        Grid grid = Make("Grid", typeof(Grid)).GetComponent<Grid>();
        grid.cellSize = new Vector3(1, 1, 0);
        grid.cellGap = Constants.GridCellGap;
        // All six tilemaps share origin 0,0 and a 64 by 64 size. CityDrawer therefore starts at
        // cell 32,32, and Commands.Map prints columns and rows 0 to 63.
        foreach (string tilemapName in new[] { "Terrain", "Roads", "Buildings", "Decoration", "Collision", "Minimap" })
        {
            Tilemap tilemap = Make("Grid/" + tilemapName, typeof(Tilemap)).GetComponent<Tilemap>();
            tilemap.origin = new Vector3Int(0, 0, 0);
            tilemap.size = new Vector3Int(64, 64, 1);
        }

        Make("Grid/Collision", typeof(EdgeCollider2D));

        // The UI canvas: mission info menu, message box, minimap, missions UI, results overlay and menu.
        Hidden("UICanvas/MissionInfoMenu", typeof(MissionInfoMenu));
        Make("UICanvas/MissionInfoMenu/TitleText", Text);
        Make("UICanvas/MissionInfoMenu/InfoText", Text);
        foreach (string button in new[] { "EasyButton", "MediumButton", "HardButton", "WagerDownButton", "WagerUpButton", "StartButton", "CancelButton" })
        {
            Make("UICanvas/MissionInfoMenu/" + button, typeof(Button));
        }

        Hidden("UICanvas/MessageBoxContent");
        Make("UICanvas/MessageBoxContent/MessageBox/BackgroundPanelOrange/TitleText", Text);
        Make("UICanvas/MessageBoxContent/MessageBox/BackgroundPanelGrey/MessageText", Text);
        foreach (string button in new[] { "LeftButton", "CentreButton", "RightButton" })
        {
            Make("UICanvas/MessageBoxContent/MessageBox/BackgroundPanelGrey/Buttons/" + button, typeof(Button));
            Make("UICanvas/MessageBoxContent/MessageBox/BackgroundPanelGrey/Buttons/" + button + "/Text", Text);
        }

        Make("UICanvas/Minimap", typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        Make("UICanvas/Minimap/Mask/MinimapImage", typeof(RawImage));
        Make("UICanvas/Minimap/Mask/Icons");

        foreach (string mission in new[] { "TimeTrial", "Collection", "WagerRace" })
        {
            Hidden("UICanvas/MissionsUI/" + mission);
            // Each mission UI root is hidden. Commands.Status lists only the active children of
            // MissionsUI, so a mission shows there once the game activates its root.
            Make("UICanvas/MissionsUI/" + mission + "/HeaderFlyout/Timer", Text, typeof(MissionTimerController));
        }

        Make("UICanvas/MissionsUI/TimeTrial/DestinationText", Text);
        Make("UICanvas/MissionsUI/Collection/ItemsFlyout/ItemsText", Text);
        Make("UICanvas/MissionsUI/WagerRace/DestinationText", Text);
        Make("UICanvas/MissionsUI/WagerRace/WagerFlyout/WagerText", Text);
        Make("UICanvas/MissionsUI/WagerRace/ReturnsFlyout/ReturnsText", Text);

        Make("UICanvas/MissionResultsOverlay", typeof(MissionResultsOverlayController));
        Hidden("UICanvas/MissionResultsOverlay/Panel");
        Make("UICanvas/MissionResultsOverlay/Panel/TitleText", Text);
        Make("UICanvas/MissionResultsOverlay/Panel/RewardText", Text);

        MissionResultsMenu resultsMenu = Make("UICanvas/MissionResultsMenu", typeof(MissionResultsMenu)).GetComponent<MissionResultsMenu>();
        resultsMenu.MissionResultsUI = Hidden("UICanvas/MissionResultsMenu/MissionResultsUI");
        foreach (Type panelType in ResultPanels)
        {
            // Each panel's PassedUI (or FailedUI) holds Panel/RewardText and an OK button wired to OnOKClicked.
            string panelPath = "UICanvas/MissionResultsMenu/MissionResultsUI/" + panelType.Name;
            // Chosen by type name; for example TimeTrialFailedMenu gets "FailedUI".
            string uiName = panelType.Name.Contains("Passed") ? "PassedUI" : "FailedUI";
            Component panel = Make(panelPath, panelType).GetComponent(panelType);
            panelType.GetField(uiName).SetValue(panel, Hidden(panelPath + "/" + uiName));
            typeof(MissionResultsMenu).GetField(panelType.Name).SetValue(resultsMenu, panel);
            Make(panelPath + "/" + uiName + "/Panel/TitleText", Text).GetComponent<TMP_Text>().text = uiName == "PassedUI" ? "MISSION PASSED" : "MISSION FAILED";
            Make(panelPath + "/" + uiName + "/Panel/RewardText", Text);
            // Binds the panel's own OnOKClicked, which must be a parameterless void instance
            // method, or CreateDelegate throws ArgumentException.
            Make(panelPath + "/" + uiName + "/Panel/OKButton", typeof(Button)).GetComponent<Button>().onClick
                .AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), panel, "OnOKClicked"));
        }

        // The game manager with every field set; the first player car is replaced by SetPlayerCar.
        GameManager gameManager = Make("GameManager", typeof(GameManager)).GetComponent<GameManager>();
        // Paths made earlier in Build return their existing objects, so these fields point at the
        // objects built above.
        gameManager.UICanvasGameObject = Make("UICanvas");
        gameManager.MessageBoxUIContentObject = Make("UICanvas/MessageBoxContent");
        gameManager.GameObjects = Make("GameObjects");
        gameManager.MinimapGameObject = Make("UICanvas/Minimap");
        gameManager.MissionsUIGameObject = Make("UICanvas/MissionsUI");
        gameManager.MissionResultsOverlayController = Make("UICanvas/MissionResultsOverlay").GetComponent<MissionResultsOverlayController>();
        gameManager.MissionResultsMenu = resultsMenu;
        // Commands reads this object's position for the car cell, the drive command and the '@' on
        // the map.
        gameManager.PlayerCarGameObject = Make("GameObjects/" + Constants.PlayerCarObjectName, typeof(CarController));
        gameManager.TilemapGridGameObject = Make("Grid");
        gameManager.DebugMenu = Make("UICanvas/DebugMenu", typeof(DebugMenu)).GetComponent<DebugMenu>();
        gameManager.CarSelector = Make("UICanvas/CarSelector", typeof(CarSelector)).GetComponent<CarSelector>();
    }

    private static LSystemRule Rule(char character, params string[] results)
    {
        LSystemRule rule = ScriptableObject.CreateInstance<LSystemRule>();
        rule.Character = character;
        rule.ResultSentences = results.ToList();
        // A single result leaves random selection off.
        rule.SelectRandomResult = results.Length > 1;
        return rule;
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        // Not recorded in Make's dictionary; used only for prefab and model children.
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// A blank model: a one-cell mesh and a renderer.
    /// </summary>
    private static GameObject Model(string name, params Type[] components)
    {
        // MeshFilter and MeshRenderer come first, then any extra components asked for.
        var model = new GameObject(name, new[] { typeof(MeshFilter), typeof(MeshRenderer) }.Concat(components).ToArray());
        // The mesh has no vertices; only its bounds, a unit cube at the origin, give it the size
        // of one cell.
        model.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
        return model;
    }

    /// <summary>
    /// A building prefab: a blank model with its four collider children.
    /// </summary>
    private static GameObject Building(string name, params Type[] components)
    {
        GameObject building = Model(name, components);
        foreach (string side in new[] { "Top", "Bottom", "Left", "Right" })
        {
            Child(building, "Building" + side + "Collider", typeof(BoxCollider2D));
        }

        // Called after the four collider children are attached.
        EngineLoop.MakeAsset(building);
        return building;
    }
}
