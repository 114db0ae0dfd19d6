using UnityEngine;

namespace LSystemGeneration
{
    /// <summary>
    /// Draws a city's roads from an L-system sentence: 'F' lays road cells, '+' and '-' turn 90
    /// degrees left and right, '[' saves and ']' restores the drawer state; other letters are skipped.
    /// </summary>
    public class CityDrawer : LSystemDrawer
    {
        #region Methods: Public
        /// <summary>
        /// Walks the sentence from the roads tilemap's centre cell, facing right, then finalizes the
        /// road pieces.
        /// </summary>
        /// <param name="sentence">The generated L-system sentence.</param>
        /// <returns>True once the roads are drawn.</returns>
        public override bool Draw(string sentence)
        {
            base.Draw(sentence);

            _CurrentGridCellPosition = new Vector3Int(GameManager.Instance.RoadsTilemap.size.x / 2, GameManager.Instance.RoadsTilemap.size.y / 2, Constants.TilemapZPosition);
            _CurrentDirection = new Vector2Int(1, 0);
            _CurrentLength = StartingLength;

            foreach (char character in sentence)
            {
                switch (character)
                {
                    case 'F':
                        // Lays the cell the drawer is on, then steps on, so it ends one cell past
                        // the last road it laid.
                        for (int i = 0; i < _CurrentLength; i++)
                        {
                            DrawInitialRoad(_CurrentGridCellPosition, _CurrentDirection.x != 0);
                            _CurrentGridCellPosition = new Vector3Int(_CurrentGridCellPosition.x + _CurrentDirection.x, _CurrentGridCellPosition.y + _CurrentDirection.y, _CurrentGridCellPosition.z);
                        }

                        _CurrentLength -= LengthDecrement;

                        if (_CurrentLength <= 0)
                        {
                            _CurrentLength = LengthResetValue;
                        }
                        break;
                    case '+':
                        _CurrentDirection = new Vector2Int(-_CurrentDirection.y, _CurrentDirection.x);
                        break;
                    case '-':
                        _CurrentDirection = new Vector2Int(_CurrentDirection.y, -_CurrentDirection.x);
                        break;
                    case '[':
                        _SavedParameters.Push(new DrawParameters(_CurrentGridCellPosition, _CurrentDirection, _CurrentLength));
                        break;
                    case ']':
                        DrawParameters savedParameters = _SavedParameters.Pop();
                        _CurrentGridCellPosition = savedParameters.Position;
                        _CurrentDirection = savedParameters.Direction;
                        _CurrentLength = savedParameters.Length;
                        break;
                }
            }

            FinalizeRoads();

            return true;
        }
        #endregion
    }
}
