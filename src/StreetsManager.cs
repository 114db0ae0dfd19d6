/*
 * Gives each straight run of road tiles a randomly generated street name and looks up the name
 * under the player's car. Initialize must succeed first, loading the prefix and suffix lists that
 * GenerateStreetName combines; on failure it stores a message in Preloader.ExceptionMessage and
 * returns false. IdentifyStreets scans the roads tilemap row by row for horizontal road tiles,
 * then column by column for vertical ones, filling Streets, which GetCurrentStreetName reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class StreetsManager : MonoBehaviour
{
    #region Properties
    static StreetsManager _Instance;
    public static StreetsManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<StreetsManager>();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Maps each road cell to its street name; cells holding neither road tile get no entry.
    /// </summary>
    public Dictionary<Vector3Int, string> Streets { get; private set; } = new Dictionary<Vector3Int, string>();
    #endregion

    #region Private Variables
    List<string> _Prefixes = new List<string>();
    List<string> _Suffixes = new List<string>();
    #endregion

    /// <summary>
    /// Failures return false instead of throwing, leaving the reason in Preloader.ExceptionMessage.
    /// </summary>
    public bool Initialize()
    {

        try
        {
            _Prefixes = Utilities.ReadIxes("Streets/Prefixes");
            _Suffixes = Utilities.ReadIxes("Streets/Suffixes");

            // A missing file gives an empty list, and every street name takes a part from each.
            if (_Prefixes.Count == 0 || _Suffixes.Count == 0)
            {
                Preloader.ExceptionMessage = "No street name prefixes or suffixes were read.";
                return false;
            }

            return true;
        }
        catch (System.Exception e)
        {
            Preloader.ExceptionMessage = e.ToString();
            return false;
        }
    }

    public void IdentifyStreets()
    {
        // Cells are visited from 0 up to the tilemap's size on each axis, at the fixed tilemap Z
        // position.
        for (int y = 0; y < GameManager.Instance.RoadsTilemap.size.y; y++)
        {
            for (int x = 0; x < GameManager.Instance.RoadsTilemap.size.x; x++)
            {
                Vector3Int tilePos = new Vector3Int(x, y, Constants.TilemapZPosition);
                TileBase tileBase = GameManager.Instance.RoadsTilemap.GetTile(tilePos);

                if (tileBase != null && tileBase.name == Constants.HorizontalRoadTileID)
                {
                    List<Vector3Int> horizontalStreet = new List<Vector3Int>();
                    horizontalStreet.Add(tilePos);
                    int x2 = x + 1;
                    // Extends the run rightward until a cell is empty, holds a different tile, or
                    // the row ends.
                    while (x2 < GameManager.Instance.RoadsTilemap.size.x)
                    {
                        Vector3Int nextTilePos = new Vector3Int(x2, y, Constants.TilemapZPosition);
                        TileBase nextTileBase = GameManager.Instance.RoadsTilemap.GetTile(nextTilePos);
                        if (nextTileBase != null && nextTileBase.name == Constants.HorizontalRoadTileID)
                        {
                            horizontalStreet.Add(nextTilePos);
                            x2++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // One name per run, so a gap splits a road into two streets with separately
                    // drawn names.
                    string streetName = GenerateStreetName();
                    foreach (var h in horizontalStreet)
                    {
                        Streets[h] = streetName;
                    }
                    // Skips to the cell that ended the run: for four tiles from x = 3, x2 is 7, x
                    // becomes 6 here and the loop's increment moves it to 7.
                    x += (x2 - x - 1);
                }
            }
        }

        // Columns outer and rows inner, so each vertical run is walked in increasing y.
        for (int x = 0; x < GameManager.Instance.RoadsTilemap.size.x; x++)
        {
            for (int y = 0; y < GameManager.Instance.RoadsTilemap.size.y; y++)
            {
                Vector3Int tilePos = new Vector3Int(x, y, Constants.TilemapZPosition);
                TileBase tileBase = GameManager.Instance.RoadsTilemap.GetTile(tilePos);

                if (tileBase != null && tileBase.name == Constants.VerticalRoadTileID)
                {
                    List<Vector3Int> verticalStreet = new List<Vector3Int>();
                    verticalStreet.Add(tilePos);
                    int y2 = y + 1;
                    while (y2 < GameManager.Instance.RoadsTilemap.size.y)
                    {
                        Vector3Int nextTilePos = new Vector3Int(x, y2, Constants.TilemapZPosition);
                        TileBase nextTileBase = GameManager.Instance.RoadsTilemap.GetTile(nextTilePos);
                        if (nextTileBase != null && nextTileBase.name == Constants.VerticalRoadTileID)
                        {
                            verticalStreet.Add(nextTilePos);
                            y2++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    string streetName = GenerateStreetName();
                    foreach (var v in verticalStreet)
                    {
                        Streets[v] = streetName;
                    }
                    // Same skip as the horizontal pass, leaving y on the cell that ended the run.
                    y += (y2 - y - 1);
                }
            }
        }
    }

    public string GetCurrentStreetName()
    {
        // The car's world position is converted to a roads-tilemap cell and looked up directly.
        Vector3Int playerTilePos = GameManager.Instance.RoadsTilemap.WorldToCell(GameManager.Instance.PlayerCarGameObject.transform.position);
        if (Streets.ContainsKey(playerTilePos))
        {
            return Streets[playerTilePos];
        }

        // Cells with no street entry give an empty string.
        return string.Empty;
    }

    string GenerateStreetName()
    {
        Randomizer.Regenerate();
        // The upper bound is exclusive, so each index lies in 0 to Count - 1; Initialize has
        // checked both lists are non-empty.
        int randomPrefixIndex = Randomizer.RNG.Next(0, _Prefixes.Count);
        Randomizer.Regenerate();
        int randomSuffixIndex = Randomizer.RNG.Next(0, _Suffixes.Count);
        return _Prefixes[randomPrefixIndex] + " " + _Suffixes[randomSuffixIndex];
    }
}
