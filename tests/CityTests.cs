/*
 * Generates the city from a seed and checks it cell by cell, then tests the L-system and the
 * Pathfinder on small hand-made inputs. Flood walks the road cells outward from the tilemap's
 * centre by breadth-first search. Its step counts back both the connectivity check and the choice
 * of a far end for the pathfinding test. Pieces maps a four-bit mask of road neighbours to the
 * tile name expected at a cell. Tests that edit the configuration file or the culture put them
 * back in a finally block, since later tests share that state.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The city that GameManager generates from a seed, the L-system rewriting and the Pathfinder.
/// </summary>
public class CityTests
{
    // The road piece for each set of road neighbours: bit 1 left, 2 right, 4 up, 8 down.
    private static readonly string[] Pieces =
    {
        null, "horRoad", "horRoad", "horRoad", "verRoad", "bottomRightCornerRoad", "bottomLeftCornerRoad", "bottomJunctionRoad",
        "verRoad", "topRightCornerRoad", "topLeftCornerRoad", "topJunctionRoad", "verRoad", "rightJunctionRoad", "leftJunctionRoad", "centreJunctionRoad"
    };

    // The start cell of the drawer: the roads tilemap's centre.
    private static Vector3Int Centre => new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, 0);

    /// <summary>
    /// The road cells of the roads tilemap by the number of steps along roads from the start cell.
    /// </summary>
    private static Dictionary<Vector3Int, int> Flood(HashSet<Vector3Int> roads)
    {
        // The centre gets step 0 even if it is not a road, so the key set equals the road set only
        // when the centre is a road and every road can be reached from it.
        var steps = new Dictionary<Vector3Int, int> { [Centre] = 0 };
        var queue = new Queue<Vector3Int>(steps.Keys);
        while (queue.Count > 0)
        {
            Vector3Int cell = queue.Dequeue();
            // In breadth-first order a cell is first reached by its fewest steps, so that count is
            // the one kept; the ContainsKey check also stops a cell from being queued twice.
            foreach (Vector3Int next in TestGame.Neighbours(cell).Where(n => roads.Contains(n) && !steps.ContainsKey(n)))
            {
                steps[next] = steps[cell] + 1;
                queue.Enqueue(next);
            }
        }

        return steps;
    }

    [Fact]
    public void City_FromASeed_HasConnectedNamedRoadsBuildingsGaragesAndTheCar()
    {
        TestGame.Start();
        Tilemap tilemap = GameManager.Instance.RoadsTilemap;
        var names = new Dictionary<Vector3Int, string>();
        for (int x = 0; x < tilemap.size.x; x++)
        {
            for (int y = 0; y < tilemap.size.y; y++)
            {
                string name = tilemap.GetTile(new Vector3Int(x, y, 0))?.name;
                if (name != null && name.Contains("Road"))
                {
                    names[new Vector3Int(x, y, 0)] = name;
                }
            }
        }

        HashSet<Vector3Int> roads = names.Keys.ToHashSet();
        Assert.Empty(TestGame.Errors);
        // The road cells read from the tilemap must match TestGame.Roads exactly, and the flood
        // must reach every one of them.
        Assert.True(roads.SetEquals(TestGame.Roads));
        Assert.True(roads.SetEquals(Flood(roads).Keys));
        foreach (Vector3Int cell in roads)
        {
            // Select's index gives each neighbour its bit in the order Neighbours returns them;
            // roads to the left and above give 1 + 4 = 5, which Pieces maps to
            // bottomRightCornerRoad.
            int mask = TestGame.Neighbours(cell).Select((n, bit) => roads.Contains(n) ? 1 << bit : 0).Sum();
            Assert.Equal(Pieces[mask], names[cell]);
            // Straight pieces must each have a street entry; corners and junctions are exempt.
            Assert.True(!names[cell].StartsWith("hor") && !names[cell].StartsWith("ver") || StreetsManager.Instance.Streets.ContainsKey(cell), "no street at " + cell);
        }

        // The seed must yield at least one of each family of pieces, so the mask check above is
        // exercised on all of them.
        Assert.All(new[] { "hor", "ver", "Corner", "Junction" }, piece => Assert.Contains(names.Values, name => name.Contains(piece)));
        Assert.Equal(roads.Count, Object.FindObjectsOfType<MeshFilter>().Count(model => model.name.Contains("Road")));
        Assert.True(StreetsManager.Instance.Streets.Values.Distinct().Count() > 1);

        // Exactly one garage per car type; sorting by the enum value makes the comparison
        // independent of the order FindObjectsOfType returns.
        Assert.Equal(new[] { Constants.CarType.LowEnd, Constants.CarType.MediumEnd, Constants.CarType.HighEnd },
                     Object.FindObjectsOfType<GarageController>().Select(garage => garage.Type).OrderBy(type => type));
        Assert.Equal(3, BuildingsManager.Instance.Garages.Count);
        BuildingController[] buildings = Object.FindObjectsOfType<BuildingController>();
        Assert.NotEmpty(buildings);
        Assert.All(buildings, building =>
        {
            // The cell's z is set to 0 before the check because the road cells all lie at z = 0.
            Vector3Int cell = GameManager.Instance.BuildingsTilemap.WorldToCell(building.transform.position);
            Assert.DoesNotContain(new Vector3Int(cell.x, cell.y, 0), roads);
        });
        Assert.Contains(TestGame.CarCell, roads);
    }

    [Fact]
    public void Buildings_FewerRoadFacingTilesThanGarages_FailWithAMessage()
    {
        // Roads along the bottom row and up the right column, with no margin around them, leave two road-facing tiles.
        string configuration = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Configuration.xml");
        string text = File.ReadAllText(configuration);
        // The replacement needs the element's exact text; the original text is kept so that the
        // finally block can write it back for the other tests.
        File.WriteAllText(configuration, text.Replace("<CityBoxFillMargin>2</CityBoxFillMargin>", "<CityBoxFillMargin>0</CityBoxFillMargin>"));
        try
        {
            SceneBuilder.Build(TestGame.Seed);
            GameController.Instance.LSystem.Axiom = "F+F";
            GameController.Instance.LSystem.Rules = new LSystemRule[0];
            GameController.Instance.LSystem.Drawer.StartingLength = 2;
            // Play runs on a worker task with a 30-second limit, so a placement loop that never
            // ends fails the test with a message instead of blocking the run.
            Assert.True(Task.Run(EngineLoop.Play).Wait(System.TimeSpan.FromSeconds(30)), "garage placement hangs");
        }
        finally
        {
            File.WriteAllText(configuration, text);
        }

        Assert.Equal(2, BuildingsManager.Instance.Garages.Count);
        Assert.Equal("Buildings Placement Failed!", TestGame.Text("MessageBoxContent/MessageBox/BackgroundPanelOrange/TitleText"));
    }

    [Fact]
    public void BuildingModels_ReadDecimalStoreyMultipliers_InACommaLocale()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a parse that used the current culture would
        // misread "1.5"; the old culture is restored in finally for the other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var skyscraper = new SkyscraperModel();
            var commercial = new CommercialModel();
            Assert.True(skyscraper.Parse(XElement.Parse("<SkyscraperModel Path=\"a\" ID=\"A\" StoreyHeightMultiplier=\"1.5\" />")));
            Assert.True(commercial.Parse(XElement.Parse("<CommercialModel Path=\"b\" ID=\"B\" StoreyHeightMultiplier=\"0.75\" />")));
            Assert.Equal((1.5f, 0.75f), (skyscraper.StoreyHeightMultiplier, commercial.StoreyHeightMultiplier));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void City_SameSeedGivesTheSameCity_AnotherSeedAnother()
    {
        string MapOf(int seed)
        {
            TestGame.Start(seed);
            return TestGame.Run("map");
        }

        string city = MapOf(TestGame.Seed);
        Assert.Equal(city, MapOf(TestGame.Seed));
        Assert.NotEqual(city, MapOf(Utilities.GetCitySeedIntFromString("xyz789")));
    }

    [Fact]
    public void LSystem_ClampsItsIterations_AndARandomRulePicksOneResult()
    {
        EngineLoop.Reset();
        LSystem system = new GameObject("LSystem").AddComponent<LSystem>();
        system.Axiom = "F";
        system.MaximumIterations = 3;
        system.Rules = new[] { Rule(false, "FX", "Y") };

        // A clamp of 0 is raised to 1, which gives one rewrite of F into FX; the non-random rule
        // yields its first result.
        system.IterationsClamp = 0;
        Assert.Equal("FX", system.Generate());
        Assert.Equal(1, system.IterationsClamp);
        // A clamp of 10 is cut to MaximumIterations, 3; X has no rule, so each pass only adds an
        // X: F, FX, FXX, FXXX.
        system.IterationsClamp = 10;
        Assert.Equal("FXXX", system.Generate());
        Assert.Equal(3, system.IterationsClamp);

        Randomizer.Initialize(1);
        system.Axiom = new string('F', 40);
        system.IterationsClamp = 1;
        system.Rules = new[] { Rule(true, "A", "BB") };
        string sentence = system.Generate();
        Assert.Matches("^(A|BB)+$", sentence);
        Assert.Contains("A", sentence);
        Assert.Contains("BB", sentence);
        // Each F becomes A (one character) or BB (two), so the count of As plus half the count of
        // Bs gives back the 40 Fs, which shows that each F was rewritten exactly once.
        Assert.Equal(40, sentence.Count(c => c == 'A') + sentence.Count(c => c == 'B') / 2);
    }

    private static LSystemRule Rule(bool random, params string[] results)
    {
        LSystemRule rule = ScriptableObject.CreateInstance<LSystemRule>();
        rule.Character = 'F';
        rule.ResultSentences = results.ToList();
        rule.SelectRandomResult = random;
        return rule;
    }

    [Fact]
    public void Pathfinder_FindsAPathOfAdjacentRoads_AndNoneToAnUnreachableCell()
    {
        TestGame.Start();
        HashSet<Vector3Int> roads = TestGame.Roads;
        // Picks a road exactly 12 steps from the centre; First throws if the seed's network has no
        // cell that far away.
        Vector3Int end = Flood(roads).First(pair => pair.Value == 12).Key;

        List<PathNode> path = Pathfinder.FindPath(Centre, end);

        Assert.Equal(Centre, path.First().Position);
        Assert.Equal(end, path.Last().Position);
        Assert.All(path.Skip(1), node => Assert.Contains(node.Position, roads));
        // Each pair of consecutive nodes must be one grid step apart, a Manhattan distance of 1,
        // so the path never jumps or moves diagonally.
        Assert.All(path.Zip(path.Skip(1)), step => Assert.Equal(1, Mathf.Abs(step.First.Position.x - step.Second.Position.x) + Mathf.Abs(step.First.Position.y - step.Second.Position.y)));
        Assert.Null(Pathfinder.FindPath(Centre, new Vector3Int(0, 0, 0)));

        // Two routes round a loop reach its bottom-right corner; the shortest path takes the lower one, 17 steps.
        string[] rows = { "   E  ", " ###  ", " #    ", " #    ", "## ###", "#  # S", "#  ###", "####  " };
        roads.Clear();
        for (int y = 0; y < rows.Length; y++)
        {
            // Rows run from top to bottom, so y is flipped: row 0 is y = 7, which puts E at (3,
            // 7), and S, in row 5 column 5, at (5, 2).
            roads.UnionWith(rows[y].Select((c, x) => (c, new Vector3Int(x, rows.Length - 1 - y, 0))).Where(cell => cell.c != ' ').Select(cell => cell.Item2));
        }

        GameController.Instance.LSystem.Drawer.RoadPositions.Clear();
        GameController.Instance.LSystem.Drawer.RoadPositions.AddRange(roads);
        // The count includes both ends, so 18 nodes are the 17 steps of the lower route.
        Assert.Equal(18, Pathfinder.FindPath(new Vector3Int(5, 2, 0), new Vector3Int(3, 7, 0)).Count);
    }
}
