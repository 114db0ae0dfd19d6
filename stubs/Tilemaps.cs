// Stand-in for the Unity engine: the grid and its tilemaps (tiles, per-cell colours and flags, BoxFill).
using System;
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    /// <summary>Converts between world positions and cells of the grid it belongs to.</summary>
    public class GridLayout : Behaviour
    {
        /// <summary>The Grid whose cell size and gap apply: the object's own, else its parent's.</summary>
        internal Grid LayoutGrid => GetComponent<Grid>() ?? transform.parent?.GetComponent<Grid>();

        public Vector3 cellSize => LayoutGrid?.cellSize ?? new Vector3(1, 1, 0);
        public Vector3 cellGap => LayoutGrid?.cellGap ?? Vector3.zero;

        /// <summary>Cell = floor(local / (cellSize + cellGap)) per axis, local being relative to this object.</summary>
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position, step = cellSize + cellGap;
            return new Vector3Int(Cell(local.x, step.x), Cell(local.y, step.y), Cell(local.z, step.z));
        }

        /// <summary>The world position of the cell's lower left corner.</summary>
        public Vector3 CellToWorld(Vector3Int cell)
        {
            Vector3 step = cellSize + cellGap;
            return transform.position + new Vector3(cell.x * step.x, cell.y * step.y, step.z == 0 ? cell.z : cell.z * step.z);
        }

        // The small tolerance keeps a position computed as cell * step (e.g. 32 * 1.1) in its cell despite float rounding.
        private static int Cell(float v, float step) => step == 0 ? Mathf.FloorToInt(v) : Mathf.FloorToInt(v / step + 1e-4f);
    }

    /// <summary>The grid that the tilemaps on its children use.</summary>
    public class Grid : GridLayout
    {
        public new Vector3 cellSize { get; set; } = new Vector3(1, 1, 0);
        public new Vector3 cellGap { get; set; } = Vector3.zero;
    }

    /// <summary>An integer box: position is its lowest corner.</summary>
    public struct BoundsInt
    {
        public Vector3Int position, size;

        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }

        public Vector3Int min => position;
        public Vector3Int max => position + size;
        public int xMin => position.x;
        public int yMin => position.y;
        public int xMax => position.x + size.x;
        public int yMax => position.y + size.y;
    }
}

namespace UnityEngine.Tilemaps
{
    [Flags]
    public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2, LockAll = 3 }

    /// <summary>The base of every tile asset.</summary>
    public class TileBase : ScriptableObject { }

    /// <summary>A tile asset: sprite, colour and flags.</summary>
    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
        public TileFlags flags = TileFlags.LockColor;
    }

    /// <summary>Tiles by cell on a child of a Grid. It keeps the very tile instance that was set.</summary>
    public sealed class Tilemap : GridLayout
    {
        [NonSerialized] private Dictionary<Vector3Int, TileBase> _Tiles = new Dictionary<Vector3Int, TileBase>();
        [NonSerialized] private Dictionary<Vector3Int, Color> _Colors = new Dictionary<Vector3Int, Color>();
        [NonSerialized] private Dictionary<Vector3Int, TileFlags> _Flags = new Dictionary<Vector3Int, TileFlags>();

        /// <summary>Lowest cell of the bounds; the bounds grow to take in a tile set outside them.</summary>
        public Vector3Int origin { get; set; }
        public Vector3Int size { get; set; }
        public BoundsInt cellBounds => new BoundsInt(origin, size);

        public TileBase GetTile(Vector3Int position) => _Tiles.TryGetValue(position, out var tile) && tile != null ? tile : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public bool HasTile(Vector3Int position) => GetTile(position) != null;

        /// <summary>Sets (or with null removes) the tile; the cell takes the tile's colour and flags.</summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                _Tiles.Remove(position);
                _Colors.Remove(position);
                _Flags.Remove(position);
                return;
            }

            _Tiles[position] = tile;
            _Colors[position] = tile is Tile t ? t.color : Color.white;
            _Flags[position] = tile is Tile f ? f.flags : TileFlags.None;
            Vector3Int lo = origin, hi = origin + size;
            origin = new Vector3Int(Low(lo.x, hi.x, position.x), Low(lo.y, hi.y, position.y), Low(lo.z, hi.z, position.z));
            hi = new Vector3Int(High(lo.x, hi.x, position.x), High(lo.y, hi.y, position.y), High(lo.z, hi.z, position.z));
            size = hi - origin;
        }

        private static int Low(int lo, int hi, int p) => hi <= lo ? p : Math.Min(lo, p);
        private static int High(int lo, int hi, int p) => hi <= lo ? p + 1 : Math.Max(hi, p + 1);

        public void SetTileFlags(Vector3Int position, TileFlags flags)
        {
            if (HasTile(position))
            {
                _Flags[position] = flags;
            }
        }

        public TileFlags GetTileFlags(Vector3Int position) => _Flags.TryGetValue(position, out var flags) ? flags : TileFlags.None;

        /// <summary>Tints the cell's tile; ignored while the cell's flags hold LockColor, as in Unity.</summary>
        public void SetColor(Vector3Int position, Color color)
        {
            if (HasTile(position) && (GetTileFlags(position) & TileFlags.LockColor) == 0)
            {
                _Colors[position] = color;
            }
        }

        public Color GetColor(Vector3Int position) => _Colors.TryGetValue(position, out var color) ? color : Color.white;

        /// <summary>
        /// Flood fill as Unity's: from position, within the box startX..endX, startY..endY (inclusive), every cell
        /// 4-connected to the start cell that holds the same tile as the start cell (no tile included) gets tile.
        /// </summary>
        public void BoxFill(Vector3Int position, TileBase tile, int startX, int startY, int endX, int endY)
        {
            TileBase target = GetTile(position);
            if (target == tile)
            {
                return;
            }

            var pending = new Stack<Vector3Int>();
            pending.Push(position);
            while (pending.Count > 0)
            {
                Vector3Int p = pending.Pop();
                if (p.x < startX || p.x > endX || p.y < startY || p.y > endY || GetTile(p) != target)
                {
                    continue;
                }

                SetTile(p, tile);
                pending.Push(new Vector3Int(p.x + 1, p.y, p.z));
                pending.Push(new Vector3Int(p.x - 1, p.y, p.z));
                pending.Push(new Vector3Int(p.x, p.y + 1, p.z));
                pending.Push(new Vector3Int(p.x, p.y - 1, p.z));
            }
        }

        public void ClearAllTiles()
        {
            _Tiles.Clear();
            _Colors.Clear();
            _Flags.Clear();
        }

        public void RefreshAllTiles() { }
    }
}
