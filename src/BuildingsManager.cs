/*
 * Builds the city's buildings on a tilemap once the roads exist, and keeps per-tile data that
 * other code reads. Initialize loads the transparent placement tile and the building definitions.
 * PlaceBuildings then computes zone radii and records every non-road cell of a margin-padded box
 * around the city as a BuildingTileInfo. It generates Perlin noise, puts three garages on random
 * road-facing tiles, and fills the remaining placement tiles with skyscrapers, commercial
 * buildings or houses, chosen by distance from the city centre and by noise. Occupancy is tracked
 * both by renaming tilemap tiles and through BuildingTileInfo.SetOccupied, and occupied
 * road-facing tiles are collected in RoadBuildings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Linq;

/// <summary>
/// Manager class which handles all the logic pertaining creation of the building GameObjects and the management of the data associated with them.
/// </summary>
public class BuildingsManager : MonoBehaviour
{
    /// <summary>
    /// The singleton instance of the class.
    /// </summary>
    private static BuildingsManager _Instance;

    /// <summary>
    /// Tile which represents a building placement location.
    /// </summary>
    private Tile _TransparentTile;

    /// <summary>
    /// Collection containing all building tile information.
    /// </summary>
    private Dictionary<Vector3Int, BuildingTileInfo> _BuildingTiles;

    /// <summary>
    /// The PerlinNoise generator.
    /// </summary>
    private PerlinNoiseGenerator _PerlinNoise;

    /// <summary>
    /// The distance from the city centre that designated skyscraper only zones begin.
    /// </summary>
    private float _SkyscraperDistance;

    /// <summary>
    /// The distance from the city centre that designated commercial only zones begin.
    /// </summary>
    private float _CommercialDistance;

    /// <summary>
    /// The distance from the city centre that noise-based building-type placement zone begins.
    /// </summary>
    private float _NoiseZoneDistance;

    /// <summary>
    /// Gets the singleton instance of the <see cref="BuildingsManager"/> class.
    /// </summary>
    public static BuildingsManager Instance
    {
        // Looks the component up in the scene on first use, and again whenever the cached
        // reference compares equal to null, which Unity also reports for a destroyed object. With
        // no such component in the scene it returns null.
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<BuildingsManager>();
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Gets the buildings info.
    /// </summary>
    public BuildingsInfo BuildingsInfo { get; private set; }

    /// <summary>
    /// Gets the building collection that is adjacent to roads.
    /// </summary>
    public Dictionary<Vector3Int, BuildingTileInfo> RoadBuildings { get; private set; } = new Dictionary<Vector3Int, BuildingTileInfo>();

    /// <summary>
    /// Gets the building collection associated with the garages.
    /// </summary>
    public Dictionary<Vector3Int, BuildingTileInfo> Garages { get; private set; } = new Dictionary<Vector3Int, BuildingTileInfo>();

    /// <summary>
    /// List collection containing all already used key indexes (used for key building placement).
    /// </summary>
    private List<int> _UsedKeyIndexes = new List<int>();

    /// <summary>
    /// Gets the Top Left tile position of the building area.
    /// </summary>
    public Vector3Int BuildingAreaTopLeftTilePosition { get; private set; }

    /// <summary>
    /// Gets the Bottom Left tile position of the building area.
    /// </summary>
    public Vector3Int BuildingAreaBottomLeftTilePosition { get; private set; }

    /// <summary>
    /// Gets the Top Right tile position of the building area.
    /// </summary>
    public Vector3Int BuildingAreaTopRightTilePosition { get; private set; }

    /// <summary>
    /// Gets the Bottom Right tile position of the building area.
    /// </summary>
    public Vector3Int BuildingAreaBottomRightTilePosition { get; private set; }

    /// <summary>
    /// Gets the building area size.
    /// </summary>
    public Vector2Int BuildingAreaSize { get; private set; }

    /// <summary>
    /// Initializes the manager.
    /// </summary>
    /// <returns></returns>
    public bool Initialize()
    {
        try
        {
            // Loaded once and used by every later placement step: AddNewBuildingTile copies it,
            // and IdentifyBuildingTiles and Clear set it directly. Any exception here is swallowed
            // without a message, unlike in ParseBuildingsInfo.
            _TransparentTile = Resources.Load("Palette Tiles/transparent") as Tile;
            return ParseBuildingsInfo();
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Parses the buildings info file.
    /// </summary>
    /// <returns></returns>
    private bool ParseBuildingsInfo()
    {
        try
        {
            BuildingsInfo = new BuildingsInfo();

            // Success comes from the parse result alone. An exception from BuildingsInfo.Parse,
            // such as a missing resource or a duplicate ID, is stored in
            // Preloader.ExceptionMessage and becomes false.
            return BuildingsInfo.Parse("Buildings/BuildingsInfo");
        }
        catch (Exception ex)
        {
            Preloader.ExceptionMessage = ex.ToString();
            return false;
        }
    }

    /// <summary>
    /// Adds a new building tile in the position provided.
    /// </summary>
    /// <param name="tilePos"></param>
    /// <returns></returns>
    private bool AddNewBuildingTile(Vector3Int tilePos, bool isInternal)
    {
        try
        {
            // Each placement cell gets its own copy of the tile, so renaming one cell to the
            // occupied ID later changes only that cell; renaming the shared asset would rename
            // every cell holding it.
            Tile buildingPlacementTile = Instantiate(_TransparentTile);
            buildingPlacementTile.name = Constants.ValidBuildingPlacementTileID;
            GameManager.Instance.BuildingsTilemap.SetTile(tilePos, buildingPlacementTile);

            // PlaceDecorativeBuildings and TrySetOccupiedTiles read the name of the tile the
            // tilemap returns, so the name is set on that tile too.
            TileBase tile = GameManager.Instance.BuildingsTilemap.GetTile(tilePos);
            tile.name = Constants.ValidBuildingPlacementTileID;

            List<float> availableRotations = new List<float>();

            bool isAdjacentToRoad;

            // A neighbour counts as road when its roads-tilemap tile name contains "Road". Each
            // road side adds its own rotation: left 90, right 270, above 180, below 0. Cells at x
            // or y of 0 or less never look left or down, and the size checks limit the right and
            // upward looks.
            if (tilePos.x > 0)
            {
                TileBase leftTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(tilePos.x - 1, tilePos.y, tilePos.z));
                if (leftTile != null)
                {
                    if (leftTile.name.Contains("Road"))
                    {
                        availableRotations.Add(90f);
                    }
                }
            }

            if (tilePos.x < GameManager.Instance.RoadsTilemap.size.x)
            {
                TileBase rightTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(tilePos.x + 1, tilePos.y, tilePos.z));
                if (rightTile != null)
                {
                    if (rightTile.name.Contains("Road"))
                    {
                        availableRotations.Add(270f);
                    }
                }
            }

            if (tilePos.y < GameManager.Instance.RoadsTilemap.size.y)
            {
                TileBase aboveTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(tilePos.x, tilePos.y + 1, tilePos.z));
                if (aboveTile != null)
                {
                    if (aboveTile.name.Contains("Road"))
                    {
                        availableRotations.Add(180f);
                    }
                }
            }

            if (tilePos.y > 0)
            {
                TileBase belowTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(tilePos.x, tilePos.y - 1, tilePos.z));
                if (belowTile != null)
                {
                    if (belowTile.name.Contains("Road"))
                    {
                        availableRotations.Add(0f);
                    }
                }
            }

            // With no road on any side, the tile is marked as not road-facing and all four
            // rotations become candidates. The isAdjacentToRoad flag is what garage selection,
            // forced placement and RoadBuildings select on.
            if (availableRotations.Count == 0)
            {
                isAdjacentToRoad = false;

                availableRotations.AddRange(new List<float>() { 0f, 90f, 180f, 270f });
            }
            else
            {
                isAdjacentToRoad = true;
            }

            Randomizer.Regenerate();

            // System.Random.Next excludes its upper bound, so this index ranges over 0 to Count -
            // 1. With one road-facing side the result is always 0.
            int randomRotationIndex = Randomizer.RNG.Next(0, availableRotations.Count);

            // Chunk indexes are floor(position / chunk size). With a chunk size of 10, x = 23
            // gives 2.3, floored to 2, times 10 is 20, and 20 / 10 is chunk 2. x = -3 gives -0.3,
            // floored to -1, so -10 and chunk -1. A chunk size of zero makes the int conversion
            // throw, and the add fails.
            int chunkX = Convert.ToInt32(Math.Floor(tilePos.x / (float)ConfigurationManager.Instance.Missions.MissionSpawnChunkSize) * ConfigurationManager.Instance.Missions.MissionSpawnChunkSize);
            int chunkY = Convert.ToInt32(Math.Floor(tilePos.y / (float)ConfigurationManager.Instance.Missions.MissionSpawnChunkSize) * ConfigurationManager.Instance.Missions.MissionSpawnChunkSize);

            int actualChunkX = chunkX / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize;
            int actualChunkY = chunkY / ConfigurationManager.Instance.Missions.MissionSpawnChunkSize;

            // Stored by position, replacing any entry already there.
            _BuildingTiles[tilePos] = new BuildingTileInfo(tilePos, isAdjacentToRoad, isInternal, actualChunkX, actualChunkY);

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when adding new building tile, returning false. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Identifies all tiles that are available for building placement and adds these tiles to the tilemap.
    /// </summary>
    /// <returns></returns>
    private bool IdentifyBuildingTiles()
    {
        try
        {
            // A fresh dictionary on each run, so tiles from an earlier city are dropped.
            _BuildingTiles = new Dictionary<Vector3Int, BuildingTileInfo>();

            int cityBoxFillMargin = ConfigurationManager.Instance.Core.CityBoxFillMargin;

            // The building area is the city's corner tiles pushed outward by CityBoxFillMargin on
            // every side.
            BuildingAreaBottomLeftTilePosition = new Vector3Int(GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.x - cityBoxFillMargin,
                                                                GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y - cityBoxFillMargin,
                                                                GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.z);

            BuildingAreaTopLeftTilePosition = new Vector3Int(GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.x - cityBoxFillMargin,
                                                             GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.y + cityBoxFillMargin,
                                                             GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.z);

            BuildingAreaBottomRightTilePosition = new Vector3Int(GameController.Instance.LSystem.Drawer.CityBottomRightTilePosition.x + cityBoxFillMargin,
                                                                 GameController.Instance.LSystem.Drawer.CityBottomRightTilePosition.y - cityBoxFillMargin,
                                                                 GameController.Instance.LSystem.Drawer.CityBottomRightTilePosition.z);

            BuildingAreaTopRightTilePosition = new Vector3Int(GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x + cityBoxFillMargin,
                                                              GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.y + cityBoxFillMargin,
                                                              GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.z);

            // Both sizes are coordinate differences, while the loops below include both ends. City
            // x from 10 to 20 with a margin of 2 gives a width of 20 but visits 21 columns.
            BuildingAreaSize = new Vector2Int(BuildingAreaTopRightTilePosition.x - BuildingAreaTopLeftTilePosition.x, BuildingAreaTopLeftTilePosition.y - BuildingAreaBottomLeftTilePosition.y);

            // A box fill with the red tile runs on the roads tilemap over the padded box, starting
            // at its bottom-left corner. The loop below then sorts cells by what the roads tilemap
            // holds.
            GameManager.Instance.RoadsTilemap.BoxFill(BuildingAreaBottomLeftTilePosition,
                                                          Resources.Load("Palette Tiles/red") as Tile,
                                                          GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.x - cityBoxFillMargin,
                                                          GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y - cityBoxFillMargin,
                                                          GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x + cityBoxFillMargin,
                                                          GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.y + cityBoxFillMargin);

            // Columns run left to right and rows top to bottom, both including the box edges, all
            // at the fixed tilemap z.
            for (int i = GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.x - cityBoxFillMargin; i <= GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x + cityBoxFillMargin; i++)
            {
                for (int j = GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.y + cityBoxFillMargin; j >= GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y - cityBoxFillMargin; j--)
                {
                    Vector3Int tilePos = new Vector3Int(i, j, Constants.TilemapZPosition);

                    // Every cell first gets the shared transparent tile. Cells that become
                    // placement tiles then get their own copy from AddNewBuildingTile, while road
                    // cells keep the shared one.
                    GameManager.Instance.BuildingsTilemap.SetTile(tilePos, _TransparentTile);

                    TileBase roadTile = GameManager.Instance.RoadsTilemap.GetTile(tilePos);

                    if (roadTile != null)
                    {
                        // Cells holding the red marker are added as non-internal. Empty cells and
                        // other non-road cells are added as internal, and road cells get no
                        // BuildingTileInfo. Only non-internal road-facing tiles are forced to
                        // attempt a building in PlaceDecorativeBuildings.
                        if (roadTile.name.Contains("red"))
                        {
                            if (!AddNewBuildingTile(tilePos, false))
                            {
                                Debug.LogError("ERROR: Failed to add new filled building tile at position " + tilePos + ", returning false.");
                                // Any failed add ends the scan; tiles added before it stay in
                                // _BuildingTiles.
                                return false;
                            }
                        }
                        else if (!roadTile.name.Contains("Road"))
                        {
                            if (!AddNewBuildingTile(tilePos, true))
                            {
                                Debug.LogError("ERROR: Failed to add new un-filled building tile at position " + tilePos + ", returning false.");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (!AddNewBuildingTile(tilePos, true))
                        {
                            Debug.LogError("ERROR: Failed to add new un-filled building tile at position " + tilePos + ", returning false.");
                            return false;
                        }
                    }
                }
            }

            // The same box is filled with the transparent tile once every cell has been
            // classified, so the red marker is read only inside this method.
            GameManager.Instance.RoadsTilemap.BoxFill(BuildingAreaBottomLeftTilePosition,
                                                      Resources.Load("Palette Tiles/transparent") as Tile,
                                                      GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.x - cityBoxFillMargin,
                                                      GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y - cityBoxFillMargin,
                                                      GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x + cityBoxFillMargin,
                                                      GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.y + cityBoxFillMargin);

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when identifying building tiles, returning false. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Gets the next random building tile info which has not already been used based on the specified conditions.
    /// </summary>
    /// <returns></returns>
    private BuildingTileInfo GetNextKeyBuildingTileInfo()
    {
        // Candidates are the road-facing tiles in dictionary order. _UsedKeyIndexes stores indexes
        // into this list rather than tiles. That works because _BuildingTiles is not changed
        // between garage spawns, so each call rebuilds the same list in the same order.
        // PlaceBuildings resets the index list.
        List<BuildingTileInfo> availableBuildingTiles = _BuildingTiles.Where(x => x.Value.IsAdjacentToRoad).Select(x => x.Value).ToList();

        while (true)
        {
            // Each attempt regenerates the random source and draws again until an unused index
            // turns up.
            Randomizer.Regenerate();

            // The upper bound is exclusive, so every road-facing tile can be chosen. With no
            // candidate the index 0 is out of range and the loop ends below.
            int tileIndex = Randomizer.RNG.Next(0, availableBuildingTiles.Count);

            if (tileIndex < availableBuildingTiles.Count && !_UsedKeyIndexes.Contains(tileIndex))
            {
                // Recording the index keeps the three garages on different tiles.
                _UsedKeyIndexes.Add(tileIndex);

                return availableBuildingTiles[tileIndex];
            }
            else
            {
                // The retry loop stops once every road-facing candidate has been used.
                if (_UsedKeyIndexes.Count >= availableBuildingTiles.Count)
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Sets up the colliders for the provided building game object.
    /// </summary>
    /// <param name="buildingGameObject"></param>
    /// <returns></returns>
    private bool SetupColliders(GameObject buildingGameObject)
    {
        try
        {
            Mesh mesh = buildingGameObject.GetComponent<MeshFilter>().mesh;

            // Mesh bounds are rounded to whole tiles, halves away from zero, and kept at least 1.
            // A width of 2.5 becomes 3, and 0.4 becomes 0, which is then raised to 1.
            int width = Convert.ToInt32(Math.Round(mesh.bounds.size.x, 0, MidpointRounding.AwayFromZero));
            int height = Convert.ToInt32(Math.Round(mesh.bounds.size.y, 0, MidpointRounding.AwayFromZero));

            if(width < 1)
                width = 1;

            if(height < 1)
                height = 1;



            // The four edge colliders are scaled to the rounded width or height, with scale 1 on
            // the other axis, and centred half a unit beyond each half-extent. For width 3 and
            // height 2, top and bottom sit at y -1.5 and 1.5 with x scale 3; left and right sit at
            // x -2 and 2 with y scale 2.
            buildingGameObject.FindChild("BuildingTopCollider").transform.localScale = new Vector3(width, 1, 1);
            buildingGameObject.FindChild("BuildingTopCollider").transform.localPosition = new Vector3(0, -(height / 2f) - 0.5f, 0);

            buildingGameObject.FindChild("BuildingBottomCollider").transform.localScale = new Vector3(width, 1, 1);
            buildingGameObject.FindChild("BuildingBottomCollider").transform.localPosition = new Vector3(0, (height / 2f) + 0.5f, 0);

            buildingGameObject.FindChild("BuildingLeftCollider").transform.localScale = new Vector3(1, height, 1);
            buildingGameObject.FindChild("BuildingLeftCollider").transform.localPosition = new Vector3(-(width / 2f) - 0.5f, 0, 0);

            buildingGameObject.FindChild("BuildingRightCollider").transform.localScale = new Vector3(1, height, 1);
            buildingGameObject.FindChild("BuildingRightCollider").transform.localPosition = new Vector3((width / 2f) + 0.5f, 0, 0);

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when setting up building colliders. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Finds and overwrites the already occupied building tiles.
    /// </summary>
    /// <param name="tileInfo"></param>
    /// <param name="modelMesh"></param>
    /// <param name="rotation"></param>
    /// <returns></returns>
    private bool TrySetOccupiedTiles(BuildingTileInfo tileInfo, Mesh modelMesh, float rotation)
    {
        List<Vector3Int> occupiedBuildingTiles = new List<Vector3Int>();

        // The footprint is the mesh bounds rounded up to whole tiles, with tileInfo.Position as
        // its bottom-left corner.
        Vector2 modelSize = new Vector2((float)Math.Ceiling(modelMesh.bounds.size.x), (float)Math.Ceiling(modelMesh.bounds.size.y));

        // Negative angles are folded to positive first, so -90 is handled like 90. For those
        // quarter turns a non-square footprint swaps width and height, so a 2 by 3 mesh at 90
        // degrees checks 3 columns and 2 rows.
        rotation = Mathf.Abs(rotation);

        if(modelSize.x != modelSize.y)
        {
            if(rotation == 90 || rotation == 270)
            {
                modelSize = new Vector2(modelSize.y, modelSize.x);
            }
        }

        for (int x = 0; x < modelSize.x; x++)
        {
            for (int y = 0; y < modelSize.y; y++)
            {
                Vector3Int tilePosCheck = new Vector3Int(tileInfo.Position.x + x, tileInfo.Position.y + y, tileInfo.Position.z);

                TileBase tileCheck = GameManager.Instance.BuildingsTilemap.GetTile(tilePosCheck);

                TileBase roadTileCheck = GameManager.Instance.RoadsTilemap.GetTile(tilePosCheck);

                // The whole footprint is checked before anything is claimed. A cell already named
                // occupied, or a road cell, rejects the placement, and nothing is renamed.
                if ((tileCheck != null && tileCheck.name == Constants.OccupiedBuildingTileID) || (roadTileCheck != null && roadTileCheck.name.Contains("Road")))
                {
                    return false;
                }
                else
                {
                    occupiedBuildingTiles.Add(tilePosCheck);
                }
            }
        }

        // Claiming renames the tile copy in each footprint cell. A footprint cell with no building
        // tile, such as one outside the padded box, returns false, and cells renamed before it
        // keep the occupied name.
        foreach (Vector3Int tile in occupiedBuildingTiles)
        {
            if (GameManager.Instance.BuildingsTilemap.GetTile(tile) != null)
            {
                GameManager.Instance.BuildingsTilemap.GetTile(tile).name = Constants.OccupiedBuildingTileID;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Spawns a new garage.
    /// </summary>
    /// <param name="buildingID"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private bool SpawnGarage(string buildingID, Constants.CarType type)
    {
        try
        {
            // Garages take one of the random road-facing tiles; null means every candidate has
            // been used or none exists.
            BuildingTileInfo tileInfo = GetNextKeyBuildingTileInfo();

            if (tileInfo == null)
            {
                return false;
            }
            else
            {
                TileBase tile = GameManager.Instance.BuildingsTilemap.GetTile(tileInfo.Position);
                // Only the chosen tile is renamed to occupied, not a whole footprint. SetOccupied
                // is not called for this tile, so its BuildingTileInfo stays unoccupied and
                // PlaceBuildings leaves it out of RoadBuildings.
                tile.name = Constants.OccupiedBuildingTileID;

                // A buildingID missing from Buildings, or a ModelID missing from BuildingModels,
                // throws KeyNotFoundException, which the catch turns into false.
                BuildingInstance building = BuildingsInfo.Buildings[buildingID];
                BuildingModel model = BuildingsInfo.BuildingModels[building.ModelID];

                // Only the mesh and material are taken from the model asset and placed on a new
                // instance of the garage prefab.
                GameObject modelGameObject = Resources.Load("Buildings/" + model.Path) as GameObject;
                Mesh mesh = modelGameObject.GetComponent<MeshFilter>().sharedMesh;
                Material material = modelGameObject.GetComponent<MeshRenderer>().sharedMaterial;

                GameObject garageGameObject = Instantiate(GameController.Instance.GarageBuildingPrefab);
                garageGameObject.GetComponent<MeshFilter>().mesh = mesh;
                garageGameObject.GetComponent<MeshRenderer>().sharedMaterial = material;
                garageGameObject.GetComponent<GarageController>().Type = type;
                garageGameObject.transform.eulerAngles = new Vector3(180f, 0f, 0f);
                garageGameObject.transform.parent = GameManager.Instance.BuildingsTilemap.transform;

                // The storey count is the noise sample's red channel at this tile times the
                // skyscraper multiplier, rounded with Math.Round's default round-to-even rule. 0.6
                // times 10 gives 6; 0.25 times 10 gives 2.5, which rounds to 2. A tile position
                // outside the sample arrays throws and ends in the catch.
                int buildingHeight = Convert.ToInt32(Math.Round(_PerlinNoise.Samples[tileInfo.Position.x][tileInfo.Position.y].r * ConfigurationManager.Instance.Generation.SkyscraperPerlinMultiplier));
                float rotation = Utilities.GetRandomNESWRotation();

                garageGameObject.transform.position = Utilities.GetModelWorldPosition(tileInfo.Position, mesh, rotation);

                // Skyscraper and commercial models are raised on z by storeys times their
                // StoreyHeightMultiplier; other models get no offset.
                if (model is SkyscraperModel)
                {
                    garageGameObject.transform.position = new Vector3(garageGameObject.transform.position.x,
                                                                      garageGameObject.transform.position.y,
                                                                      garageGameObject.transform.position.z + (buildingHeight * ((SkyscraperModel)model).StoreyHeightMultiplier));
                }
                else if (model is CommercialModel)
                {
                    garageGameObject.transform.position = new Vector3(garageGameObject.transform.position.x,
                                                                      garageGameObject.transform.position.y,
                                                                      garageGameObject.transform.position.z + (buildingHeight * ((CommercialModel)model).StoreyHeightMultiplier));
                }

                // White stays when the type matches none of the three cases; each case reads a
                // named entry from ColoursManager.
                Color garageIconColour = Color.white;

                switch (type)
                {
                    case Constants.CarType.LowEnd:
                        garageIconColour = ColoursManager.Instance.Colours["LowEndGarageIcon"].Colour;
                        break;
                    case Constants.CarType.MediumEnd:
                        garageIconColour = ColoursManager.Instance.Colours["MediumEndGarageIcon"].Colour;
                        break;
                    case Constants.CarType.HighEnd:
                        garageIconColour = ColoursManager.Instance.Colours["HighEndGarageIcon"].Colour;
                        break;
                }

                MinimapManager.Instance.AddIcon(garageGameObject,
                                                buildingID,
                                                garageIconColour,
                                                ConfigurationManager.Instance.Minimap.GarageIconRenderSize,
                                                (int)Constants.MinimapIconFlags.ShowOnlyWithinCircle,
                                                Resources.Load<Sprite>("Minimap/Icons/minimapGarageIcon"));

                // Keyed by tile position; a second garage on the same position would overwrite the
                // first entry.
                Garages[tileInfo.Position] = tileInfo;

                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when spawning garage. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Spawns a random skyscraper on the selected tile position.
    /// </summary>
    /// <param name="tileInfo"></param>
    /// <returns></returns>
    private bool TrySpawnRandomSkyscraper(BuildingTileInfo tileInfo)
    {
        try
        {
            // Only models whose runtime type is exactly SkyscraperModel are candidates. With none,
            // Next(0, 0) returns 0, indexing the empty list throws, and the method returns false.
            List<SkyscraperModel> skyscraperModels = BuildingsInfo.BuildingModels.Values.Where(x => x.GetType() == typeof(SkyscraperModel)).Cast<SkyscraperModel>().ToList();

            Randomizer.Regenerate();

            int modelIndex = Randomizer.RNG.Next(0, skyscraperModels.Count);

            SkyscraperModel buildingModel = skyscraperModels[modelIndex];

            float rotation = Utilities.GetRandomNESWRotation();

            GameObject modelGameObject = Resources.Load("Buildings/" + buildingModel.Path) as GameObject;
            Mesh mesh = modelGameObject.GetComponent<MeshFilter>().sharedMesh;
            Material material = modelGameObject.GetComponent<MeshRenderer>().sharedMaterial;

            // When the footprint is rejected, no building is made and the method still returns
            // true, so false only ever means an exception.
            if (TrySetOccupiedTiles(tileInfo, mesh, rotation))
            {
                GameObject buildingGameObject = Instantiate(GameController.Instance.DecorativeBuildingPrefab);
                buildingGameObject.GetComponent<MeshFilter>().mesh = mesh;
                buildingGameObject.GetComponent<MeshRenderer>().sharedMaterial = material;
                buildingGameObject.transform.eulerAngles = new Vector3(180f, 0f, rotation);
                buildingGameObject.transform.parent = GameManager.Instance.BuildingsTilemap.transform;

                // Height reads the same noise sample used by the zone test. With 7 storeys and a
                // StoreyHeightMultiplier of 0.5, the building moves 3.5 along z.
                int buildingHeight = Convert.ToInt32(Math.Round(_PerlinNoise.Samples[tileInfo.Position.x][tileInfo.Position.y].r * ConfigurationManager.Instance.Generation.SkyscraperPerlinMultiplier));

                // The position is computed from tile, mesh and rotation first, and then only z is
                // changed.
                buildingGameObject.transform.position = Utilities.GetModelWorldPosition(tileInfo.Position, mesh, rotation);
                buildingGameObject.transform.position = new Vector3(buildingGameObject.transform.position.x,
                                                                    buildingGameObject.transform.position.y,
                                                                    buildingGameObject.transform.position.z + (buildingHeight * buildingModel.StoreyHeightMultiplier));

                // Only a building whose colliders were set up is recorded on the tile. On failure
                // the object is destroyed, but the footprint cells claimed above keep the occupied
                // name.
                if (SetupColliders(buildingGameObject))
                {
                    tileInfo.SetOccupied(buildingGameObject);
                    return true;
                }
                else
                {
                    Debug.LogError("ERROR: Failed to setup colliders for building, destroying...");
                    Destroy(buildingGameObject);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when spawning random skyscraper. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Spawns a random commercial building on the selected tile position.
    /// </summary>
    /// <param name="tileInfo"></param>
    /// <returns></returns>
    private bool TrySpawnRandomCommercial(BuildingTileInfo tileInfo)
    {
        try
        {
            // Same steps as TrySpawnRandomSkyscraper, using commercial models; an empty list
            // throws and returns false.
            List<CommercialModel> commercialModels = BuildingsInfo.BuildingModels.Values.Where(x => x.GetType() == typeof(CommercialModel)).Cast<CommercialModel>().ToList();

            Randomizer.Regenerate();

            int modelIndex = Randomizer.RNG.Next(0, commercialModels.Count);

            CommercialModel buildingModel = commercialModels[modelIndex];

            float rotation = Utilities.GetRandomNESWRotation();

            GameObject modelGameObject = Resources.Load("Buildings/" + buildingModel.Path) as GameObject;
            Mesh mesh = modelGameObject.GetComponent<MeshFilter>().sharedMesh;
            Material material = modelGameObject.GetComponent<MeshRenderer>().sharedMaterial;

            if (TrySetOccupiedTiles(tileInfo, mesh, rotation))
            {
                GameObject buildingGameObject = Instantiate(GameController.Instance.DecorativeBuildingPrefab);
                buildingGameObject.GetComponent<MeshFilter>().mesh = mesh;
                buildingGameObject.GetComponent<MeshRenderer>().sharedMaterial = material;
                buildingGameObject.transform.eulerAngles = new Vector3(180f, 0f, rotation);
                buildingGameObject.transform.parent = GameManager.Instance.BuildingsTilemap.transform;

                // Uses CommercialPerlinMultiplier where the skyscraper path uses
                // SkyscraperPerlinMultiplier.
                int buildingHeight = Convert.ToInt32(Math.Round(_PerlinNoise.Samples[tileInfo.Position.x][tileInfo.Position.y].r * ConfigurationManager.Instance.Generation.CommercialPerlinMultiplier));

                buildingGameObject.transform.position = Utilities.GetModelWorldPosition(tileInfo.Position, mesh, rotation);
                buildingGameObject.transform.position = new Vector3(buildingGameObject.transform.position.x,
                                                                    buildingGameObject.transform.position.y,
                                                                    buildingGameObject.transform.position.z + (buildingHeight * buildingModel.StoreyHeightMultiplier));

                if (SetupColliders(buildingGameObject))
                {
                    tileInfo.SetOccupied(buildingGameObject);
                    return true;
                }
                else
                {
                    Debug.LogError("ERROR: Failed to setup colliders for building, destroying...");
                    Destroy(buildingGameObject);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when spawning random commercial. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Spawns a random house on the selected tile.
    /// </summary>
    /// <param name="tileInfo"></param>
    /// <returns></returns>
    private bool TrySpawnRandomHouse(BuildingTileInfo tileInfo)
    {
        try
        {
            // Houses follow the same steps but get no height offset, since HouseModel has no
            // storey multiplier.
            List<HouseModel> houseModels = BuildingsInfo.BuildingModels.Values.Where(x => x.GetType() == typeof(HouseModel)).Cast<HouseModel>().ToList();

            Randomizer.Regenerate();

            int modelIndex = Randomizer.RNG.Next(0, houseModels.Count);

            HouseModel buildingModel = houseModels[modelIndex];

            float rotation = Utilities.GetRandomNESWRotation();

            GameObject modelGameObject = Resources.Load("Buildings/" + buildingModel.Path) as GameObject;
            Mesh mesh = modelGameObject.GetComponent<MeshFilter>().sharedMesh;
            Material material = modelGameObject.GetComponent<MeshRenderer>().sharedMaterial;

            if (TrySetOccupiedTiles(tileInfo, mesh, rotation))
            {
                GameObject buildingGameObject = Instantiate(GameController.Instance.DecorativeBuildingPrefab);
                buildingGameObject.GetComponent<MeshFilter>().mesh = mesh;
                buildingGameObject.GetComponent<MeshRenderer>().sharedMaterial = material;
                buildingGameObject.transform.eulerAngles = new Vector3(180f, 0f, rotation);
                buildingGameObject.transform.parent = GameManager.Instance.BuildingsTilemap.transform;

                buildingGameObject.transform.position = Utilities.GetModelWorldPosition(tileInfo.Position, mesh, rotation);

                if (SetupColliders(buildingGameObject))
                {
                    tileInfo.SetOccupied(buildingGameObject);
                    return true;
                }
                else
                {
                    Debug.LogError("ERROR: Failed to setup colliders for building, destroying...");
                    Destroy(buildingGameObject);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR: Caught an exception when spawning random house. The exception is: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Determines whether [should spawn in zone] [the specified tile information].
    /// </summary>
    /// <param name="tileInfo">The tile information.</param>
    /// <returns>
    ///   <c>true</c> if [should spawn in zone] [the specified tile information]; otherwise, <c>false</c>.
    /// </returns>
    private bool ShouldSpawnInZone(BuildingTileInfo tileInfo)
    {
        // A tile is in the zone when the red channel of its noise sample is at or below the
        // configured cap. SpawnBuilding uses this in both noise bands, choosing skyscraper over
        // commercial in one and commercial over house in the other.
        return _PerlinNoise.Samples[tileInfo.Position.x][tileInfo.Position.y].r <= ConfigurationManager.Instance.Generation.BuildingTypeNoiseZonePerlinCap;
    }

    /// <summary>
    /// Determines which building to spawn based on the tile position info and spawns the randomly selected building.
    /// </summary>
    /// <param name="tileInfo"></param>
    /// <returns></returns>
    private bool SpawnBuilding(BuildingTileInfo tileInfo, bool mustSpawn = false)
    {
        // Distance is the straight-line tile distance from the city centre, and the first matching
        // ring decides the type. With a skyscraper radius of 10, a noise band of 3 and a
        // commercial radius of 25: 8 gives a skyscraper, 12 a skyscraper or commercial by noise,
        // 20 commercial, 27 commercial or house by noise, and 30 a house.
        float distance = Math.Abs(Mathf.Sqrt(Mathf.Pow(GameController.Instance.LSystem.Drawer.CityCentreTilePosition.x - tileInfo.Position.x, 2f) + Mathf.Pow(GameController.Instance.LSystem.Drawer.CityCentreTilePosition.y - tileInfo.Position.y, 2f)));

        if (distance <= _SkyscraperDistance)
        {
            return TrySpawnRandomSkyscraper(tileInfo);
        }
        else if (distance <= _SkyscraperDistance + _NoiseZoneDistance)
        {
            // The plain | evaluates both sides; with mustSpawn set, the tile always gets a
            // skyscraper in this band.
            if (ShouldSpawnInZone(tileInfo) | mustSpawn)
            {
                return TrySpawnRandomSkyscraper(tileInfo);
            }

            return TrySpawnRandomCommercial(tileInfo);
        }
        else if (distance <= _CommercialDistance && !mustSpawn)
        {
            // A mustSpawn tile skips this ring and always passes the next test. So in the example
            // above, a forced tile at distance 20 gets commercial or a house by noise rather than
            // plain commercial.
            return TrySpawnRandomCommercial(tileInfo);
        }
        else if (distance <= _CommercialDistance + _NoiseZoneDistance)
        {
            if (ShouldSpawnInZone(tileInfo))
            {
                return TrySpawnRandomCommercial(tileInfo);
            }

            return TrySpawnRandomHouse(tileInfo);
        }
        else
        {
            return TrySpawnRandomHouse(tileInfo);
        }
    }

    /// <summary>
    /// Places all the garage buildings.
    /// </summary>
    /// <returns></returns>
    private bool PlaceKeyBuildings()
    {
        // Garages are placed in a fixed order, and the first failure stops the rest; garages
        // already placed stay in the scene and in Garages.
        if (SpawnGarage("LowEndGarage", Constants.CarType.LowEnd))
        {
            if (SpawnGarage("MediumEndGarage", Constants.CarType.MediumEnd))
            {
                if (SpawnGarage("HighEndGarage", Constants.CarType.HighEnd))
                {
                    return true;
                }
                else
                {
                    Debug.LogError("ERROR: Failed to spawn high-end garage.");
                }
            }
            else
            {
                Debug.LogError("ERROR: Failed to spawn medium-end garage.");
            }
        }
        else
        {
            Debug.LogError("ERROR: Failed to spawn low-end garage.");
        }

        return false;
    }

    /// <summary>
    /// Try to place all decorative buildings on the designated building tiles.
    /// </summary>
    private bool PlaceDecorativeBuildings()
    {
        try
        {
            // A snapshot of the tiles. Each tile's current tilemap name decides whether it can
            // still take a building.
            List<BuildingTileInfo> tiles = _BuildingTiles.Values.ToList();

            foreach (BuildingTileInfo tile in tiles)
            {
                TileBase tileBase = GameManager.Instance.BuildingsTilemap.GetTile(tile.Position);

                // Footprint cells claimed by an earlier building, and garage tiles, were renamed
                // to OccupiedBuildingTileID; this test is what keeps them from getting a second
                // building.
                if (tileBase.name.Contains(Constants.ValidBuildingPlacementTileID))
                {
                    if (tile.IsAdjacentToRoad && !tile.IsInternal)
                    {
                        // Road-facing tiles from the red-marked area always attempt a building,
                        // and mustSpawn steers the zone choice in SpawnBuilding. The attempt can
                        // still place nothing when the footprint is blocked.
                        SpawnBuilding(tile, true);
                    }
                    else
                    {
                        Randomizer.Regenerate();

                        // Next(0, 100) gives 0 to 99, so with CityDensity 30 the 31 values 0 to 30
                        // pass, a 31 percent chance. A density of 99 or more always passes, and a
                        // negative density never does. SpawnBuilding's result is ignored here.
                        if (Randomizer.RNG.Next(0, 100) <= GameController.Instance.CityDensity)
                        {
                            SpawnBuilding(tile);
                        }
                    }
                }
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Places all buildings.
    /// </summary>
    /// <returns></returns>
    public bool PlaceBuildings()
    {
        try
        {
            // Each radius is half the diagonal of a box that is a percentage of the city size. A
            // 100 by 60 city at 20 percent gives a 20 by 12 box, a diagonal of about 23.3 and a
            // radius of about 11.7. The commercial radius adds the skyscraper radius, so it is
            // also measured from the centre.
            _SkyscraperDistance = Math.Abs(Mathf.Sqrt(Mathf.Pow(GameController.Instance.LSystem.Drawer.CitySize.x / 100f * GameController.Instance.SkyscrapersZoneSizePercentage, 2) + Mathf.Pow(GameController.Instance.LSystem.Drawer.CitySize.y / 100f * GameController.Instance.SkyscrapersZoneSizePercentage, 2))) / 2f;
            _CommercialDistance = Math.Abs(Mathf.Sqrt(Mathf.Pow(GameController.Instance.LSystem.Drawer.CitySize.x / 100f * GameController.Instance.CommercialZoneSizePercentage, 2) + Mathf.Pow(GameController.Instance.LSystem.Drawer.CitySize.y / 100f * GameController.Instance.CommercialZoneSizePercentage, 2))) / 2f + _SkyscraperDistance;
            _NoiseZoneDistance = ConfigurationManager.Instance.Generation.BuildingTypeNoiseZoneSize;

            // The collections are replaced rather than cleared, so a reference taken before this
            // call keeps the old contents. The key-index list is reset so every road-facing tile
            // can again take a garage.
            RoadBuildings = new Dictionary<Vector3Int, BuildingTileInfo>();
            Garages = new Dictionary<Vector3Int, BuildingTileInfo>();

            _UsedKeyIndexes = new List<int>();

            if (IdentifyBuildingTiles())
            {
                // Noise is generated after tiles are identified and before any building is placed,
                // because garage heights and every zone and height choice read it by tile
                // position.
                _PerlinNoise = new PerlinNoiseGenerator(new Vector2Int(GameManager.Instance.BuildingsTilemap.size.x, GameManager.Instance.BuildingsTilemap.size.y), 35f, new Vector2Int(1, 1), GameController.Instance.PerlinOffset);
                _PerlinNoise.Generate();

                if (PlaceKeyBuildings())
                {
                    if (PlaceDecorativeBuildings())
                    {
                        // RoadBuildings is filled last, from road-facing tiles whose
                        // BuildingTileInfo was set occupied. BuildingController searches it to
                        // match a building to a mission; garages are not in it.
                        foreach (KeyValuePair<Vector3Int, BuildingTileInfo> tile in _BuildingTiles)
                        {
                            if (tile.Value.IsAdjacentToRoad && tile.Value.IsOccupied)
                            {
                                RoadBuildings[tile.Key] = tile.Value;
                            }
                        }

                        return true;
                    }
                }
            }

            // Any failed step returns false, leaving whatever was placed so far in place.
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Clears all previously added tiles from the tilemap.
    /// </summary>
    public void Clear()
    {
        try
        {
            // Every cell from 0 to size minus one on both axes gets the shared transparent tile.
            // Building objects and the tile dictionaries are left as they are, and exceptions are
            // swallowed.
            for (int x = 0; x < GameManager.Instance.BuildingsTilemap.size.x; x++)
            {
                for (int y = 0; y < GameManager.Instance.BuildingsTilemap.size.y; y++)
                {
                    Vector3Int tilePos = new Vector3Int(x, y, Constants.TilemapZPosition);

                    GameManager.Instance.BuildingsTilemap.SetTile(tilePos, _TransparentTile);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Represents a building tile information about its place in the cityscape, occupied status et cetera.
    /// </summary>
    public class BuildingTileInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BuildingTileInfo"/> class.
        /// </summary>
        /// <param name="position">The tile position on the grid.</param>
        public BuildingTileInfo(Vector3Int position, bool isAdjacentToRoad, bool isInternal, int chunkX, int chunkY)
        {
            // IsOccupied starts false and BuildingGameObject starts null until SetOccupied is
            // called.
            Position = position;
            IsAdjacentToRoad = isAdjacentToRoad;
            IsInternal = isInternal;
            // ChunkX and ChunkY are chunk indexes, not tile coordinates; AddNewBuildingTile passes
            // floor(position / MissionSpawnChunkSize).
            ChunkX = chunkX;
            ChunkY = chunkY;
        }

        /// <summary>
        /// Gets the tile position.
        /// </summary>
        public Vector3Int Position { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [is adjacent to road].
        /// </summary>
        public bool IsAdjacentToRoad { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [is internal].
        /// </summary>
        public bool IsInternal { get; private set; }

        /// <summary>
        /// Gets the chunk x coordinate.
        /// </summary>
        public int ChunkX { get; private set; }

        /// <summary>
        /// Gets the chunk y coordinate.
        /// </summary>
        public int ChunkY { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this building tile is occupied.
        /// </summary>
        public bool IsOccupied { get; private set; }

        /// <summary>
        /// Gets the building game object that is occupying this building tile position.
        /// </summary>
        public GameObject BuildingGameObject { get; private set; }

        /// <summary>
        /// Sets the building occupying this tile; the tile counts as occupied when the building is not null.
        /// </summary>
        /// <param name="buildingGameObject">The building game object being spawned in this tile.</param>
        public void SetOccupied(GameObject buildingGameObject)
        {
            // Passing null marks the tile free again.
            IsOccupied = buildingGameObject != null;

            BuildingGameObject = buildingGameObject;
        }
    }
}
