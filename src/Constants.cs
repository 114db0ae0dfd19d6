using System;
using UnityEngine;

/// <summary>
/// Values shared by the game's scripts: enums, tile and icon IDs, audio IDs and sentinel values.
/// </summary>
public static class Constants
{
    #region Enums
    public enum GameState { Playing, Paused }
    public enum MissionDifficulties { Easy, Medium, Hard, Sentinel }
    public enum CarType { LowEnd, MediumEnd, HighEnd }
    public enum AudioType { SFX, Music }

    /// <summary>
    /// Bit flags of a minimap icon (MinimapIcon.Flags).
    /// </summary>
    [Flags]
    public enum MinimapIconFlags
    {
        ShowOnlyWhenInMission = 1,
        ShowOnlyWithinCircle = 2,
        SyncRotationWithReferenceObject = 4
    }
    #endregion

    #region Settings
    /// <summary>
    /// Keys of SettingsManager.Settings.
    /// </summary>
    public static class Settings
    {
        public const string MusicVolume = "MusicVolume";
        public const string SFXVolume = "SFXVolume";
    }
    #endregion

    #region World
    public const int TilemapZPosition = 0;
    /// <summary>
    /// The cell gap of the scene's tilemap grid; (0, 0) keeps the shifted centre on the start cell.
    /// </summary>
    public static readonly Vector3 GridCellGap = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Positions no real object takes. The z of 0 survives a round trip through Vector2.
    /// </summary>
    public static readonly Vector3 SentinelVector3 = new Vector3(-99999f, -99999f, 0f);
    public static readonly Vector3Int SentinelVector3Int = new Vector3Int(-99999, -99999, 0);
    /// <summary>
    /// Opens a mission at its building.
    /// </summary>
    public const KeyCode InteractKeyCode = KeyCode.E;
    public const string PlayerCarObjectName = "PlayerCar";
    public const string PlayerCarIconName = "PlayerCarIcon";
    #endregion

    #region Tile IDs
    // Building tile IDs hold neither "Road" nor "red"; road tile IDs are the road model names.
    public const string ValidBuildingPlacementTileID = "ValidBuildingPlacement";
    public const string OccupiedBuildingTileID = "OccupiedBuilding";
    public const string HorizontalRoadTileID = "horRoad";
    public const string VerticalRoadTileID = "verRoad";
    public const string TopLeftCornerRoadTileID = "topLeftCornerRoad";
    public const string TopRightCornerRoadTileID = "topRightCornerRoad";
    public const string BottomLeftCornerRoadTileID = "bottomLeftCornerRoad";
    public const string BottomRightCornerRoadTileID = "bottomRightCornerRoad";
    public const string TopJunctionRoadTileID = "topJunctionRoad";
    public const string BottomJunctionRoadTileID = "bottomJunctionRoad";
    public const string LeftJunctionRoadTileID = "leftJunctionRoad";
    public const string RightJunctionRoadTileID = "rightJunctionRoad";
    public const string CentreJunctionRoadTileID = "centreJunctionRoad";
    #endregion

    #region Minimap icon names
    public const string CollectionItemDestinationPrefix = "CollectionItem";
    public const string TimeTrialDestinationIconName = "TimeTrialDestination";
    public const string WagerRaceDestinationIconName = "WagerRaceDestination";
    #endregion

    #region Audio IDs
    public const string UIButtonSelectAudioID = "UIButtonSelect";
    public const string UIButtonBackAudioID = "UIButtonBack";
    public const string UIButtonFocusAudioID = "UIButtonFocus";
    public const string UIButtonInactiveSelectAudioID = "UIButtonInactiveSelect";
    public const string UIButtonInactiveFocusAudioID = "UIButtonInactiveFocus";
    public const string UIPageTransToAudioID = "UIPageTransTo";
    public const string UIPageTransFromAudioID = "UIPageTransFrom";
    public const string UIPageTransBackToAudioID = "UIPageTransBackTo";
    public const string UIPageTransBackFromAudioID = "UIPageTransBackFrom";
    #endregion
}
