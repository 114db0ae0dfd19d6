/*
 * Places road tiles and road models on the shared roads tilemap and derives the city's bounding
 * corners. Draw resets the save stack, loads the transparent tile and sets all four extreme
 * positions to the tilemap's centre cell. It must run before any road is drawn, because
 * DrawRoadAndSetTile clones that tile and compares each cell against those extremes.
 * DrawInitialRoad and DrawRoadAndSetTile write a named tile, a model, a minimap tile and the
 * extremes for each cell. FinalizeRoads then rescans every road tile and chooses a straight,
 * dead-end, corner or junction model from its road neighbours. Last, it computes the city's
 * corners, size and centre.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class LSystemDrawer : MonoBehaviour
{
    protected Vector3Int _CurrentGridCellPosition;
    protected Vector2Int _CurrentDirection;
    protected int _CurrentLength;
    /// <summary>
    /// Recreated empty on each Draw call.
    /// </summary>
    protected Stack<DrawParameters> _SavedParameters;

    public int StartingLength = 8;
    public int LengthDecrement = 2;
    public int LengthResetValue = 2;

    /// <summary>
    /// Neither Draw nor FinalizeRoads clears this list, so positions carry over between runs.
    /// </summary>
    public List<Vector3Int> RoadPositions { get; private set; } = new List<Vector3Int>();

    /// <summary>
    /// Keeps one model per cell so a redraw can destroy the previous model. Emptied at the end of
    /// FinalizeRoads.
    /// </summary>
    private Dictionary<Vector3Int, GameObject> _RoadGameObjects = new Dictionary<Vector3Int, GameObject>();

    /// <summary>
    /// Static, so all drawers share it. Each Draw call reloads it.
    /// </summary>
    private static Tile _TransparentTile = null;

    /// <summary>
    /// These four extremes start at the centre cell and grow outward as roads are drawn.
    /// </summary>
    private Vector3Int _LeftMostTilePosition;
    private Vector3Int _RightMostTilePosition;
    private Vector3Int _TopMostTilePosition;
    private Vector3Int _BottomMostTilePosition;

    public Vector3Int CityTopLeftTilePosition { get; private set; }
    public Vector3Int CityBottomLeftTilePosition { get; private set; }
    public Vector3Int CityTopRightTilePosition { get; private set; }
    public Vector3Int CityBottomRightTilePosition { get; private set; }
    public Vector3Int CityCentreTilePosition { get; private set; }
    public Vector2Int CitySize { get; private set; }

    public virtual bool Draw(string sentenceToDraw)
    {
        _SavedParameters = new Stack<DrawParameters>();
        _TransparentTile = Resources.Load("Palette Tiles/transparent") as Tile;
        // Example: a tilemap of size 100×60 starts every extreme at (50, 30, z).
        _LeftMostTilePosition = new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, Constants.TilemapZPosition);
        _RightMostTilePosition = new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, Constants.TilemapZPosition);
        _TopMostTilePosition = new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, Constants.TilemapZPosition);
        _BottomMostTilePosition = new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, Constants.TilemapZPosition);

        return false;
    }

    protected void FinalizeRoads()
    {
        // All eleven models are loaded once per call and reused for every cell in the scan.
        Object horRoadModel = Resources.Load("Models/Roads/horRoad", typeof(GameObject));
        Object verRoadModel = Resources.Load("Models/Roads/verRoad", typeof(GameObject));
        Object topLeftCornerRoadModel = Resources.Load("Models/Roads/topLeftCornerRoad", typeof(GameObject));
        Object topRightCornerRoadModel = Resources.Load("Models/Roads/topRightCornerRoad", typeof(GameObject));
        Object bottomLeftCornerRoadModel = Resources.Load("Models/Roads/bottomLeftCornerRoad", typeof(GameObject));
        Object bottomRightCornerRoadModel = Resources.Load("Models/Roads/bottomRightCornerRoad", typeof(GameObject));
        Object topJunctionRoadModel = Resources.Load("Models/Roads/topJunctionRoad", typeof(GameObject));
        Object bottomJunctionRoadModel = Resources.Load("Models/Roads/bottomJunctionRoad", typeof(GameObject));
        Object leftJunctionRoadModel = Resources.Load("Models/Roads/leftJunctionRoad", typeof(GameObject));
        Object rightJunctionRoadModel = Resources.Load("Models/Roads/rightJunctionRoad", typeof(GameObject));
        Object centreJunctionRoadModel = Resources.Load("Models/Roads/centreJunctionRoad", typeof(GameObject));

        // The centre cell gets a left-junction road before the scan reads any neighbours.
        Vector3Int cellPosition = new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, Constants.TilemapZPosition);

        DrawRoadAndSetTile(cellPosition, leftJunctionRoadModel, Constants.LeftJunctionRoadTileID);

        // The scan runs from origin up to origin+size-1 on both axes, with x in the outer loop.
        for (int x = GameManager.Instance.RoadsTilemap.origin.x; x < GameManager.Instance.RoadsTilemap.origin.x + GameManager.Instance.RoadsTilemap.size.x; x++)
        {
            for (int y = GameManager.Instance.RoadsTilemap.origin.y; y < GameManager.Instance.RoadsTilemap.origin.y + GameManager.Instance.RoadsTilemap.size.y; y++)
            {
                Vector3Int currentCellPosition = new Vector3Int(x, y, Constants.TilemapZPosition);
                TileBase currentTile = GameManager.Instance.RoadsTilemap.GetTile(currentCellPosition);

                // A cell counts as a road only if its tile name contains "Road". Neighbours that
                // fail this test are set to null, so only null versus non-null matters below.
                if (currentTile != null && currentTile.name.Contains("Road") == true)
                {
                    TileBase upTile = null;
                    TileBase downTile = null;
                    TileBase leftTile = null;
                    TileBase rightTile = null;

                    if (x >= GameManager.Instance.RoadsTilemap.origin.x)
                    {
                        // GetTile returns null for a cell with no tile, so a missing neighbour
                        // reads as no road.
                        leftTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(currentCellPosition.x - 1, currentCellPosition.y, currentCellPosition.z));

                        if (leftTile != null && leftTile.name.Contains("Road") == false)
                        {
                            leftTile = null;
                        }
                    }

                    if (x < GameManager.Instance.RoadsTilemap.origin.x + GameManager.Instance.RoadsTilemap.size.x)
                    {
                        rightTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(currentCellPosition.x + 1, currentCellPosition.y, currentCellPosition.z));

                        if (rightTile != null && rightTile.name.Contains("Road") == false)
                        {
                            rightTile = null;
                        }
                    }

                    if (y >= GameManager.Instance.RoadsTilemap.origin.y)
                    {
                        // Up is +y and down is -y.
                        upTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(currentCellPosition.x, currentCellPosition.y + 1, currentCellPosition.z));

                        if (upTile != null && upTile.name.Contains("Road") == false)
                        {
                            upTile = null;
                        }
                    }

                    if (y < GameManager.Instance.RoadsTilemap.origin.y + GameManager.Instance.RoadsTilemap.size.y)
                    {
                        downTile = GameManager.Instance.RoadsTilemap.GetTile(new Vector3Int(currentCellPosition.x, currentCellPosition.y - 1, currentCellPosition.z));

                        if (downTile != null && downTile.name.Contains("Road") == false)
                        {
                            downTile = null;
                        }
                    }

                    // The branch is chosen by which neighbours are roads. For example, left and
                    // right only gives a horizontal road, and all four gives the centre junction.
                    // A cell with no road neighbours matches no branch and keeps its existing tile
                    // and model.
                    if (leftTile != null && rightTile != null && upTile == null && downTile == null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, horRoadModel, Constants.HorizontalRoadTileID);
                    }
                    else if (leftTile == null && rightTile == null && upTile != null && downTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, verRoadModel, Constants.VerticalRoadTileID);
                    }
                    else if (rightTile == null && downTile == null && leftTile != null && upTile == null)
                    {
                        // A single left neighbour means the road ends on this cell's right side.
                        DrawRoadAndSetTile(currentCellPosition, horRoadModel, Constants.HorizontalRoadTileID);

                        // This relies on DrawRoadAndSetTile having just stored the new model under
                        // this cell.
                        Extensions.FindChild(_RoadGameObjects[currentCellPosition], "RoadDeadEndRight").SetActive(true);
                    }
                    else if (rightTile != null && downTile == null && leftTile == null && upTile == null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, horRoadModel, Constants.HorizontalRoadTileID);

                        Extensions.FindChild(_RoadGameObjects[currentCellPosition], "RoadDeadEndLeft").SetActive(true);
                    }
                    else if (rightTile == null && downTile != null && leftTile == null && upTile == null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, verRoadModel, Constants.VerticalRoadTileID);

                        Extensions.FindChild(_RoadGameObjects[currentCellPosition], "RoadDeadEndTop").SetActive(true);
                    }
                    else if (rightTile == null && downTile == null && leftTile == null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, verRoadModel, Constants.VerticalRoadTileID);

                        Extensions.FindChild(_RoadGameObjects[currentCellPosition], "RoadDeadEndBottom").SetActive(true);
                    }
                    else if (rightTile != null && downTile != null && leftTile == null && upTile == null)
                    {
                        // Right and down neighbours make this cell the top-left corner of a turn.
                        DrawRoadAndSetTile(currentCellPosition, topLeftCornerRoadModel, Constants.TopLeftCornerRoadTileID);
                    }
                    else if (rightTile == null && downTile != null && leftTile != null && upTile == null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, topRightCornerRoadModel, Constants.TopRightCornerRoadTileID);
                    }
                    else if (rightTile != null && downTile == null && leftTile == null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, bottomLeftCornerRoadModel, Constants.BottomLeftCornerRoadTileID);
                    }
                    else if (rightTile == null && downTile == null && leftTile != null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, bottomRightCornerRoadModel, Constants.BottomRightCornerRoadTileID);
                    }
                    else if (rightTile != null && downTile != null && leftTile != null && upTile == null)
                    {
                        // The junction is named after the side whose neighbour is missing. Here up
                        // is the missing side.
                        DrawRoadAndSetTile(currentCellPosition, topJunctionRoadModel, Constants.TopJunctionRoadTileID);
                    }
                    else if (rightTile != null && downTile == null && leftTile != null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, bottomJunctionRoadModel, Constants.BottomJunctionRoadTileID);
                    }
                    else if (rightTile != null && downTile != null && leftTile == null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, leftJunctionRoadModel, Constants.LeftJunctionRoadTileID);
                    }
                    else if (rightTile == null && downTile != null && leftTile != null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, rightJunctionRoadModel, Constants.RightJunctionRoadTileID);
                    }
                    else if (rightTile != null && downTile != null && leftTile != null && upTile != null)
                    {
                        DrawRoadAndSetTile(currentCellPosition, centreJunctionRoadModel, Constants.CentreJunctionRoadTileID);
                    }
                }
            }
        }

        // Each corner combines the x of the left or right extreme with the y of the top or bottom
        // extreme.
        CityTopLeftTilePosition = new Vector3Int(_LeftMostTilePosition.x, _TopMostTilePosition.y, _LeftMostTilePosition.z);
        CityBottomLeftTilePosition = new Vector3Int(_LeftMostTilePosition.x, _BottomMostTilePosition.y, _LeftMostTilePosition.z);
        CityTopRightTilePosition = new Vector3Int(_RightMostTilePosition.x, _TopMostTilePosition.y, _RightMostTilePosition.z);
        CityBottomRightTilePosition = new Vector3Int(_RightMostTilePosition.x, _BottomMostTilePosition.y, _RightMostTilePosition.z);
        // Example: left x=40, right x=60, top y=70, bottom y=50 gives a size of (20, 20). The next
        // line then gives a centre of (50, 60).
        CitySize = new Vector2Int(CityTopRightTilePosition.x - CityTopLeftTilePosition.x, CityTopLeftTilePosition.y - CityBottomLeftTilePosition.y);
        CityCentreTilePosition = new Vector3Int(CityTopLeftTilePosition.x + CitySize.x / 2, CityBottomLeftTilePosition.y + CitySize.y / 2, CityTopLeftTilePosition.z);

        // Only the dictionary entries are dropped. The model objects stay in the scene under the
        // tilemap.
        _RoadGameObjects.Clear();
    }

    private void DrawRoadAndSetTile(Vector3Int cellPosition, Object roadObject, string tileName)
    {
        // Cloning gives each cell its own named tile instance. A null _TransparentTile, meaning
        // Draw has not run, makes this fail.
        Tile newTile = Object.Instantiate<Tile>(_TransparentTile);
        newTile.name = tileName;

        GameManager.Instance.RoadsTilemap.SetTile(cellPosition, newTile);
        GameManager.Instance.RoadsTilemap.GetTile(cellPosition).name = tileName;

        // Destroying the earlier model at this cell keeps one model per cell.
        if (_RoadGameObjects.ContainsKey(cellPosition))
        {
            Destroy(_RoadGameObjects[cellPosition]);
            _RoadGameObjects.Remove(cellPosition);
        }

        GameObject roadGameObject = Object.Instantiate(roadObject) as GameObject;

        roadGameObject.transform.parent = GameManager.Instance.RoadsTilemap.transform;
        // The road prefab needs a MeshFilter, since its shared mesh feeds the placement.
        roadGameObject.transform.position = Utilities.GetModelWorldPosition(cellPosition, roadGameObject.GetComponent<MeshFilter>().sharedMesh, roadGameObject.transform.eulerAngles.z);
        roadGameObject.name = tileName;
        roadGameObject.layer = LayerMask.NameToLayer("Roads");
        // Models are created and tracked either way. The configuration flag only decides whether
        // they are visible.
        roadGameObject.SetActive(ConfigurationManager.Instance.Core.DrawRoadModels);

        _RoadGameObjects[cellPosition] = roadGameObject;

        // Appended once per cell, though a cell drawn first is redrawn when finalized.
        if (!RoadPositions.Contains(cellPosition))
        {
            RoadPositions.Add(cellPosition);
        }

        MinimapManager.Instance.DrawMinimapTile(cellPosition, ColoursManager.Instance.Colours["MinimapRoad"].Colour);

        // The else-if chain updates at most one extreme per call. For example, a cell that is both
        // further left and higher only moves the left extreme.
        if (cellPosition.x < _LeftMostTilePosition.x)
        {
            _LeftMostTilePosition = cellPosition;
        }
        else if (cellPosition.x > _RightMostTilePosition.x)
        {
            _RightMostTilePosition = cellPosition;
        }
        else if (cellPosition.y > _TopMostTilePosition.y)
        {
            _TopMostTilePosition = cellPosition;
        }
        else if (cellPosition.y < _BottomMostTilePosition.y)
        {
            _BottomMostTilePosition = cellPosition;
        }
    }

    protected void DrawInitialRoad(Vector3Int cellPosition, bool horizontalRoad = true)
    {
        if (horizontalRoad)
        {
            // Loads the straight model by path and draws one straight segment, horizontal by
            // default.
            DrawRoadAndSetTile(cellPosition, Resources.Load("Models/Roads/horRoad"), Constants.HorizontalRoadTileID);
        }
        else
        {
            DrawRoadAndSetTile(cellPosition, Resources.Load("Models/Roads/verRoad"), Constants.VerticalRoadTileID);
        }
    }
}
