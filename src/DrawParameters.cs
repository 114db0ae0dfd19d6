using UnityEngine;

/// <summary>
/// The drawer state that a save letter keeps and a restore letter brings back.
/// </summary>
public class DrawParameters
{
    #region Properties: Public
    public Vector3Int Position { get; private set; }
    public Vector2Int Direction { get; private set; }
    public int Length { get; private set; }
    #endregion

    #region Constructors: Public
    /// <summary>
    /// Initializes variables.
    /// </summary>
    /// <param name="position">The grid cell the drawer is at.</param>
    /// <param name="direction">The direction the drawer moves in.</param>
    /// <param name="length">The number of cells the next draw letter lays.</param>
    public DrawParameters(Vector3Int position, Vector2Int direction, int length)
    {
        Position = position;
        Direction = direction;
        Length = length;
    }
    #endregion
}
