/*
 * Builds a city when the scene starts and then keeps the camera on the player car. Start caches
 * the child tilemaps and calls StartNewGame. StartNewGame centres the camera, seeds the randomizer
 * and runs the generation passes in a fixed order: roads from the L-system, streets, buildings,
 * terrain colouring, collision bounds, minimap, then the player car at the centre. Terrain,
 * collision and the camera clamp in LateUpdate all read the city corner positions that the
 * L-system drawer produces. SetPlayerCar and SetGameState change shared state and raise
 * PlayerCarChanged and GameStateChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Object = UnityEngine.Object;

/// <summary>
/// Handles the actual creation of games, including the creation of the city and player cars, as well as the minimap, the
/// setting of the two aforementioned objects' initial positions and rotations, and other various tasks involved in the
/// setup of the city, player and some UI elements.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Variables: Public
    public GameObject UICanvasGameObject;
    public GameObject MessageBoxUIContentObject;
    public GameObject GameObjects;
    public GameObject MinimapGameObject;
    public GameObject MissionsUIGameObject;
    public MissionResultsOverlayController MissionResultsOverlayController;
    public MissionResultsMenu MissionResultsMenu;
    /// <summary>
    /// Must already reference a car before SetPlayerCar runs, because that method reads this
    /// object's position and rotation before replacing it.
    /// </summary>
    public GameObject PlayerCarGameObject;
    public GameObject TilemapGridGameObject;
    public DebugMenu DebugMenu;
    public CarSelector CarSelector;
    #endregion
    
    #region Variables: Private
    private static GameManager _Instance;
    
    /// <summary>
    /// Picked once in StartNewGame, so RestartAmbientMusic always replays the same track for the
    /// rest of that game.
    /// </summary>
    private AudioFile _AmbientMusicFile;
    #endregion
    
    #region Properties: Public
    public MissionInfoMenu MissionInfoMenu { get; private set; }
    /// <summary>
    /// Set only in Start by looking up a named child of TilemapGridGameObject. These properties
    /// stay null until Start has run.
    /// </summary>
    public Tilemap TerrainTilemap { get; private set; }
    public Tilemap RoadsTilemap { get; private set; }
    public Tilemap BuildingsTilemap { get; private set; }
    public Tilemap DecorationTilemap { get; private set; }
    public Tilemap CollisionTilemap { get; private set; }
    public Tilemap MinimapTilemap { get; private set; }
    
    /// <summary>
    /// A new manager starts in Playing; only SetGameState changes it afterwards.
    /// </summary>
    public Constants.GameState GameState { get; private set; } = Constants.GameState.Playing;

    /// <summary>
    /// StartNewGame sets this to the configured starting money. IncrementMoney clamps to the caps,
    /// but assigning through this setter does not.
    /// </summary>
    public int Money { get; set; }
    public bool IsPaused { get; set; }
    public bool CanPause { get; set; } = true;
    public AudioFile CurrentMusicFile { get; set; }
    #endregion
    
    #region Events: Public
    
    /// <summary>
    /// Invoked when the current game state is changed.
    /// </summary>
    public event EventHandler<GameStateChangedEventArgs> GameStateChanged;

    /// <summary>
    /// Invokes the <see cref="GameStateChanged"/> event.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    private void OnGameStateChanged(GameStateChangedEventArgs e)
    {
        // With no subscribers the null-conditional call does nothing.
        GameStateChanged?.Invoke(this, e);
    }
    
    /// <summary>
    /// Invoked when the player's current car is changed.
    /// </summary>
    public event EventHandler PlayerCarChanged;
    /// <summary>
    /// Invokes the <see cref="PlayerCarChanged"/> event.
    /// </summary>
    private void OnPlayerCarChanged()
    {
        PlayerCarChanged?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    #region Properties: Public
    /// <summary>
    /// Found lazily with FindObjectOfType on first access and cached. It stays null if no
    /// GameManager is in the scene.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<GameManager>();
            }

            return _Instance;
        }
    }
    #endregion

    #region Methods: Public

    /// <summary>
    /// Performs the creation of the game world.
    /// </summary>
    public void StartNewGame()
    {
        // Integer halves of the roads tilemap size give the centre cell; for example, a size of
        // 101 gives 50.
        var centre = (Vector3)new Vector3Int(
            Instance.RoadsTilemap.size.x / 2, 
            Instance.RoadsTilemap.size.y / 2, 
            Constants.TilemapZPosition
            );
        
        // Adds the gap that accumulates between cells up to the centre; for example, a gap of 0.1
        // and a centre of 50 give 50 + 5 = 55. Abs keeps the added offset non-negative.
        centre.x += Math.Abs(Constants.GridCellGap.x * centre.x);
        centre.y += Math.Abs(Constants.GridCellGap.y * centre.y);

        Camera.main.transform.position = new Vector3(centre.x, centre.y, ConfigurationManager.Instance.Core.CameraZPosition);
        Camera.main.transform.LookAt(centre);

        MessageBoxManager.Instance.SetMessageBoxObject(MessageBoxUIContentObject.FindChild("MessageBox"),
            MessageBoxUIContentObject);

        // The randomizer is initialised with the city seed before any pass runs.
        Randomizer.Initialize(GameController.Instance.CitySeed);
        MinimapManager.Instance.Initialize(MinimapGameObject, Camera.main);
        this.Money = ConfigurationManager.Instance.Player.StartingMoney;

        // Order matters: later passes read the corner positions and road tiles this pass produces,
        // and CarsPass needs a road tile under the centre.
        RoadsPass();
        
        StreetsPass();
        
        // Not awaited: the pass runs synchronously up to its first await, so placement finishes
        // here and only the failure message box continues after StartNewGame moves on.
        BuildingsPass(); // Async
        
        TerrainPass();
            
        CollisionPass();
        
        MinimapPass(); // Async

        // Runs after MinimapPass, so the minimap first gets an icon for the existing car and
        // SetPlayerCar then adds one for the replacement.
        CarsPass(centre);

        // The chosen ambient file is stored so RestartAmbientMusic can return to it after other
        // music.
        _AmbientMusicFile = AudioManager.Instance.AudioGroups["AmbienceBGMGroup"].GetRandomFile();
        RestartAmbientMusic();
    }

    /// <summary>
    /// Sets the <see cref="PlayerCarGameObject"/> variable to the specified game object.
    /// </summary>
    /// <param name="playerCarGameObject">The game object to set <see cref="PlayerCarGameObject"/> to.</param>
    public void SetPlayerCar(GameObject playerCarGameObject)
    {
        // The old car's position and rotation are saved so the new car appears in the same place.
        var prevPos = PlayerCarGameObject.transform.position;
        var prevRot = PlayerCarGameObject.transform.eulerAngles;
        
        // Destroy takes effect at the end of the frame, but the field is repointed to the new
        // instance right after.
        Object.Destroy(PlayerCarGameObject);
            
        // A fresh copy is made, so the passed object itself is never placed or modified.
        PlayerCarGameObject = Instantiate(playerCarGameObject);
        PlayerCarGameObject.name = Constants.PlayerCarObjectName;
        PlayerCarGameObject.transform.parent = GameObjects.transform;

        PlayerCarGameObject.transform.position = prevPos;
        PlayerCarGameObject.transform.eulerAngles = prevRot;
        
        // Instantiate keeps the source's active state, so the copy is activated explicitly.
        PlayerCarGameObject.SetActive(true);
            
        // The new car gets its own minimap icon whose rotation follows the car, and only after
        // that are listeners told of the change.
        MinimapManager.Instance.AddIcon(PlayerCarGameObject, Constants.PlayerCarIconName, ColoursManager.Instance.Colours["MinimapPlayer"].Colour, ConfigurationManager.Instance.Minimap.PlayerIconRenderSize, (int)Constants.MinimapIconFlags.SyncRotationWithReferenceObject, Resources.Load<Sprite>("Minimap/Icons/minimapPlayerIcon"));
        OnPlayerCarChanged();
    }

    public void RestartAmbientMusic()
    {
        // Stops whatever is recorded as current and records the ambient file as current before
        // playing it.
        AudioManager.Instance.StopFile(CurrentMusicFile);
        CurrentMusicFile = _AmbientMusicFile;
        AudioManager.Instance.PlayFile(_AmbientMusicFile, true, -1f);
    }
    
    /// <summary>
    /// Increments the amount of money the Player has.
    /// </summary>
    /// <param name="amount">The amount to increment by.</param>
    public void IncrementMoney(int amount)
    {
        // Clamps the result to the configured caps. For example, with a high cap of 1000, a
        // balance of 950 and an amount of 100, money becomes 1000. A negative amount is clamped
        // the same way at the low cap.
        if (Money + amount >= ConfigurationManager.Instance.Player.HighMoneyCap)
        {
            this.Money = ConfigurationManager.Instance.Player.HighMoneyCap;
        }
        else if (Money + amount <= ConfigurationManager.Instance.Player.LowMoneyCap)
        {
            this.Money = ConfigurationManager.Instance.Player.LowMoneyCap;
        }
        else
        {
            this.Money += amount;
        }
    }

    /// <summary>
    /// Sets the current <see cref="GameState"/>.
    /// </summary>
    /// <param name="newState">The new game state.</param>
    public void SetGameState(Constants.GameState newState)
    {
        // The event is raised before the state is stored, so handlers still see the old value in
        // GameState. It fires even when the new state equals the current one.
        OnGameStateChanged(new GameStateChangedEventArgs(this.GameState, newState));
        this.GameState = newState;
    }
    #endregion

    #region Methods: Private

    /// <summary>
    /// Tints grass tiles per square chunk, each chunk with a random grass colour. When blending is
    /// enabled it then softens the bands along chunk edges.
    /// </summary>
    private void TerrainPass()
    {
        var tile = Resources.Load("Palette Tiles/Terrain Tiles/grassNew") as Tile;
        // Number of chunks needed to cover the roads tilemap, rounded up; for example, 200 / 32 =
        // 6.25 gives 7.
        var xDimension =
            Convert.ToInt32(Math.Ceiling((float)RoadsTilemap.size.x / ConfigurationManager.Instance.Terrain.TerrainChunkWidth));
        var yDimension =
            Convert.ToInt32(Math.Ceiling((float)RoadsTilemap.size.y / ConfigurationManager.Instance.Terrain.TerrainChunkHeight));
        // Keyed by chunk column and row; the tile loop below looks up every tile's chunk here.
        var coloursPerChunk = new Dictionary<Tuple<int, int>, Color>();

        for (int x = 0; x < xDimension; x++)
        {
            for (int y = 0; y < yDimension; y++)
            {
                coloursPerChunk[new Tuple<int, int>(x, y)] = ColoursManager.Instance.ColourGroups["Grass"].GetRandomColourEntry().Colour;
            }
        }

        var noiseTiles = new Dictionary<Vector3Int, int>();

        // Round up to chunk boundary (e.g., 7 * 32 = 256)
        var terrainSize = new Vector2Int(
            Convert.ToInt32(Math.Ceiling(BuildingsTilemap.size.x * (1f / ConfigurationManager.Instance.Terrain.TerrainChunkWidth))) * ConfigurationManager.Instance.Terrain.TerrainChunkWidth,
            Convert.ToInt32(Math.Ceiling(BuildingsTilemap.size.y * (1f / ConfigurationManager.Instance.Terrain.TerrainChunkHeight))) * ConfigurationManager.Instance.Terrain.TerrainChunkHeight
        );

        var chunkWidth = ConfigurationManager.Instance.Terrain.TerrainChunkWidth;
            
        // Starts the rows at a chunk boundary at or below the city's bottom-left y; this uses the
        // chunk width as the step. For example, with a width of 32, y = 40 gives 32 and y = -10
        // gives -32.
        var bottomLeftChunkHeight = GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y > 0
            ? Convert.ToInt32(Math.Floor(GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y / (double) chunkWidth) * chunkWidth)
            : Convert.ToInt32(
                Math.Ceiling(Math.Abs(GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y) / (double) chunkWidth) * -chunkWidth);
 
        // Columns start at zero, but rows may start negative, from the aligned bottom row.
        for (var x = 0; x < terrainSize.x; x++)
        {
            for (var y = bottomLeftChunkHeight; y < terrainSize.y; y++)
            {
                var pos = new Vector3Int(x, y, Constants.TilemapZPosition);
                
                // Integer division truncates toward zero and Abs folds negative rows onto
                // non-negative chunk indices; for example, y = -40 gives -1, then 1.
                var chunkX = Math.Abs(pos.x / ConfigurationManager.Instance.Terrain.TerrainChunkWidth);
                var chunkY = Math.Abs(pos.y / ConfigurationManager.Instance.Terrain.TerrainChunkHeight);
                    
                // C# % keeps the sign of the dividend, so -5 % 32 is -5 and Abs turns it into an
                // offset of 5.
                var xWithinChunk = Math.Abs(pos.x % ConfigurationManager.Instance.Terrain.TerrainChunkWidth);
                var yWithinChunk = Math.Abs(pos.y % ConfigurationManager.Instance.Terrain.TerrainChunkHeight);
                
                TerrainTilemap.SetTile(pos, tile);
                // Clearing the flags removes Unity's colour lock; without this the SetColor call
                // below has no effect.
                TerrainTilemap.SetTileFlags(pos, TileFlags.None);

                TerrainTilemap.SetColor(pos, coloursPerChunk[new Tuple<int, int>(chunkX, chunkY)]);

                bool isInNoisedArea = false;

                // Marks tiles within the noise-zone distance of any chunk edge. For example, with
                // a chunk width of 32 and a zone of 3, offsets 0 to 2 and 30 to 31 are marked.
                // Only the keys of this dictionary are read later.
                if (!noiseTiles.ContainsKey(pos))
                {
                    if (xWithinChunk < ConfigurationManager.Instance.Terrain.TerrainNoiseZoneWidth)
                    {
                        isInNoisedArea = true;
                    }
                    else if (ConfigurationManager.Instance.Terrain.TerrainChunkWidth - xWithinChunk < ConfigurationManager.Instance.Terrain.TerrainNoiseZoneWidth)
                    {
                        isInNoisedArea = true;
                    }

                    if (yWithinChunk < ConfigurationManager.Instance.Terrain.TerrainNoiseZoneHeight)
                    {
                        isInNoisedArea = true;
                    }
                    else if (ConfigurationManager.Instance.Terrain.TerrainChunkHeight - yWithinChunk < ConfigurationManager.Instance.Terrain.TerrainNoiseZoneHeight)
                    {
                        isInNoisedArea = true;
                    }

                    if (isInNoisedArea)
                    {
                        noiseTiles[pos] = 0;
                    }
                }
                
            }
        }

        // Perform Bilinear interpolation... or not.
        if (ConfigurationManager.Instance.Terrain.IsBilinearInterpolationEnabled)
        {
            // New colours are collected first and applied afterwards, so every blended tile
            // averages its neighbours' original chunk colours rather than already blended ones.
            var secondPass = new Dictionary<Vector3Int, Color>();
            foreach (var pair in noiseTiles)
            {
                var key = pair.Key;
                
                var curColour = TerrainTilemap.GetColor(key);
                
                // Each neighbour defaults to the tile's own colour and is replaced only when
                // inside the bounds checked below.
                var colourWest = curColour;
                var colourEast = curColour;
                var colourNorth = curColour;
                var colourSouth = curColour;
                
                if (key.x > 0)
                {
                    colourWest = TerrainTilemap.GetColor(new Vector3Int(key.x - 1, key.y, key.z));
                }

                if (key.x < terrainSize.x - 1)
                {
                    colourEast = TerrainTilemap.GetColor(new Vector3Int(key.x + 1, key.y, key.z));
                }

                if (key.y > 0)
                {
                    colourSouth = TerrainTilemap.GetColor(new Vector3Int(key.x, key.y - 1, key.z));
                }

                if (key.y < terrainSize.y - 1)
                {
                    colourNorth = TerrainTilemap.GetColor(new Vector3Int(key.x, key.y + 1, key.z));
                }

                // The four neighbour colours are passed in the order west, east, north, south.
                var newColours = new List<Color>() {colourWest, colourEast, colourNorth, colourSouth };
                secondPass[key] = Utilities.BilinearInterpolate(newColours, 0.5f);
            }

            foreach(KeyValuePair<Vector3Int, Color> entry in secondPass)
            {
                TerrainTilemap.SetColor(entry.Key, entry.Value);
            }
        }
    }

    private void RoadsPass()
    {
        // A failed draw is only logged, and the remaining passes still run.
        if (!GameController.Instance.LSystem.Draw())
        {
            Debug.LogError($"ERROR: Failed to draw L-System!");
        }
    }

    private void StreetsPass()
    {
        StreetsManager.Instance.IdentifyStreets();
    }

    private async System.Threading.Tasks.Task BuildingsPass()
    {
        // On failure, any partial placement is cleared and the game continues without buildings
        // while the message is shown.
        if (!BuildingsManager.Instance.PlaceBuildings())
        {
            BuildingsManager.Instance.Clear();
            await MessageBoxManager.Instance.Show("Buildings Placement Failed!",
                "Failed to place buildings! The game will still function, but no buildings will be present.");
        }
    }

    private async System.Threading.Tasks.Task MinimapPass()
    {
        // When the minimap is enabled, the car present at this point gets an icon before the
        // minimap is built. A failed build, or a disabled minimap, hides the minimap object.
        if (ConfigurationManager.Instance.Minimap.IsEnabled)
        {
            MinimapManager.Instance.AddIcon(PlayerCarGameObject, Constants.PlayerCarIconName, ColoursManager.Instance.Colours["MinimapPlayer"].Colour, ConfigurationManager.Instance.Minimap.PlayerIconRenderSize, (int)Constants.MinimapIconFlags.SyncRotationWithReferenceObject, Resources.Load<Sprite>("Minimap/Icons/minimapPlayerIcon"));
            if (!MinimapManager.Instance.CreateMinimap())
            {
                MinimapGameObject.SetActive(false);
                await MessageBoxManager.Instance.Show(
                    "Mini-Map Creation Failed!",
                    "Failed to create mini-map! The game will still function, but the mini-map has been disabled.");
            }
        }
        else
        {
            MinimapGameObject.SetActive(false);
        }
    }

    private void CarsPass(Vector3 centre)
    {
        // Cars are regenerated and the randomizer reset before picking; LowEndCars must not be
        // empty.
        CarsManager.Instance.RegenerateCars();
        Randomizer.Regenerate();
        
        // The upper bound of Next is exclusive, so the index always falls within the list.
        var randValue = Randomizer.RNG.Next(0, CarsManager.Instance.LowEndCars.Count);
        SetPlayerCar(CarsManager.Instance.LowEndCars[randValue]);

        // This overrides the position SetPlayerCar copied from the previous car and uses the
        // configured player Z.
        PlayerCarGameObject.transform.position = new Vector3(centre.x, centre.y, ConfigurationManager.Instance.Player.ZPosition);

        // A tile must exist at the centre cell. On a horizontal road the car is turned 90 degrees
        // about Z; otherwise it keeps the rotation copied from the previous car.
        if(RoadsTilemap.GetTile(RoadsTilemap.WorldToCell(centre)).name.Contains(Constants.HorizontalRoadTileID))
        {
            PlayerCarGameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
        }
    }

    private void CollisionPass()
    {
        // The edge collider is given a closed outline around the city. The fifth point repeats the
        // first to close the loop. The bottom edge is moved down and the top edge up by half a
        // unit, with no change in x.
        var edgeCol = CollisionTilemap.gameObject.GetComponent<EdgeCollider2D>();
        edgeCol.points = new Vector2[] { new Vector2(GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.x,
            GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y-0.5f),
            new Vector2(GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.x,
                GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.y+0.5f),
            new Vector2(GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x,
                GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.y+0.5f),
            new Vector2(GameController.Instance.LSystem.Drawer.CityBottomRightTilePosition.x,
                GameController.Instance.LSystem.Drawer.CityBottomRightTilePosition.y-0.5f),
            new Vector2(GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.x,
                GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y-0.5f)
        };
    }
    #endregion
    
    #region Methods: Private

    /// <summary>
    /// Initializes variables.
    /// </summary>
    private void Start()
    {
        // Each child is looked up by name, so these names must match the scene hierarchy. The
        // lookups must finish before StartNewGame, because the passes read the tilemaps.
        this.MissionInfoMenu = UICanvasGameObject.FindChild("MissionInfoMenu").GetComponent<MissionInfoMenu>();
        this.TerrainTilemap = TilemapGridGameObject.FindChild("Terrain").GetComponent<Tilemap>();
        this.RoadsTilemap = TilemapGridGameObject.FindChild("Roads").GetComponent<Tilemap>();
        this.BuildingsTilemap = TilemapGridGameObject.FindChild("Buildings").GetComponent<Tilemap>();
        this.DecorationTilemap = TilemapGridGameObject.FindChild("Decoration").GetComponent<Tilemap>();
        this.CollisionTilemap = TilemapGridGameObject.FindChild("Collision").GetComponent<Tilemap>();
        this.MinimapTilemap = TilemapGridGameObject.FindChild("Minimap").GetComponent<Tilemap>();
        
        StartNewGame();
    }
    
    /// <summary>
    /// Adjusts the camera position within set restraints so that it remains inside of the city, and never outside.
    /// </summary>
    private void LateUpdate()
    {
        // Runs after all Update calls, so the camera uses the car's final position for the frame.
        // It is then clamped in x between the top-left and top-right corners and in y between the
        // bottom-left and top-left corners.
        Camera.main.transform.position = new Vector3(PlayerCarGameObject.transform.position.x, PlayerCarGameObject.transform.position.y, ConfigurationManager.Instance.Core.CameraZPosition);
        Camera.main.transform.LookAt(PlayerCarGameObject.transform);
        
        if (Camera.main.transform.position.x <= GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.x)
        {
            Camera.main.transform.position = new Vector3(GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.x, Camera.main.transform.position.y, ConfigurationManager.Instance.Core.CameraZPosition);
        }
        else if (Camera.main.transform.position.x > GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x)
        {
            Camera.main.transform.position = new Vector3(GameController.Instance.LSystem.Drawer.CityTopRightTilePosition.x, Camera.main.transform.position.y, ConfigurationManager.Instance.Core.CameraZPosition);
        }

        if (Camera.main.transform.position.y >= GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.y)
        {
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, GameController.Instance.LSystem.Drawer.CityTopLeftTilePosition.y, ConfigurationManager.Instance.Core.CameraZPosition);
        }
        else if (Camera.main.transform.position.y <= GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y)
        {
            // Both clamps keep the configured camera Z, so only x and y are ever limited.
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, GameController.Instance.LSystem.Drawer.CityBottomLeftTilePosition.y, ConfigurationManager.Instance.Core.CameraZPosition);
        }
    }
    #endregion

    #region Classes: Public
    /// <summary>
    /// Contains additional information, such as the old and new game state, for the <seealso cref="GameStateChanged"/> event.
    /// </summary>
    public class GameStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are set once in the constructor and are read-only to handlers.
        /// </summary>
        public Constants.GameState OldState { get; private set; }
        public Constants.GameState NewState { get; private set; }

        /// <summary>
        /// Initializes variables.
        /// </summary>
        /// <param name="oldState">The old game state.</param>
        /// <param name="newState">The new game state.</param>
        public GameStateChangedEventArgs(Constants.GameState oldState, Constants.GameState newState)
        {
            this.OldState = oldState;
            this.NewState = newState;
        }
    }
    #endregion
}
