using System;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's configuration, read from the Resources data file "Configuration". Every property of a
/// section is an element of the same name; a Vector2 has X and Y attributes.
/// </summary>
public class ConfigurationManager
{
    #region Singleton
    private static ConfigurationManager _Instance;
    public static ConfigurationManager Instance => _Instance ??= new ConfigurationManager();
    #endregion

    #region Sections
    public CoreConfiguration Core { get; private set; }
    public PlayerConfiguration Player { get; private set; }
    public TerrainConfiguration Terrain { get; private set; }
    public MinimapConfiguration Minimap { get; private set; }
    public GenerationConfiguration Generation { get; private set; }
    public MissionsConfiguration Missions { get; private set; }
    #endregion

    #region Loading
    /// <summary>
    /// Reads the data file; on failure stores the exception for the Preloader and returns false.
    /// </summary>
    public bool Load()
    {
        try
        {
            TextAsset textAsset = Resources.Load("Configuration") as TextAsset;
            Fill(this, XDocument.Parse(textAsset.text).Root);
            return true;
        }
        catch (Exception e)
        {
            Preloader.ExceptionMessage = e.ToString();
            return false;
        }
    }

    /// <summary>
    /// Sets every public property of target from the child element of the same name; a missing one throws.
    /// </summary>
    private static void Fill(object target, XElement element)
    {
        foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            XElement child = element.Element(property.Name)
                ?? throw new FormatException($"The configuration element {element.Name} has no {property.Name}.");
            property.SetValue(target, Read(property.PropertyType, child));
        }
    }

    private static object Read(Type type, XElement element)
    {
        if (type == typeof(Vector2))
        {
            return new Vector2(float.Parse(element.Attribute("X").Value, CultureInfo.InvariantCulture),
                               float.Parse(element.Attribute("Y").Value, CultureInfo.InvariantCulture));
        }
        if (type.IsPrimitive)
        {
            return Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
        }

        object section = Activator.CreateInstance(type);
        Fill(section, element);
        return section;
    }
    #endregion

    #region Section classes
    public class CoreConfiguration
    {
        public float CameraZPosition { get; private set; }
        /// <summary>Cells added around the city box when the building area is filled.</summary>
        public int CityBoxFillMargin { get; private set; }
        public bool DrawRoadModels { get; private set; }
    }

    public class PlayerConfiguration
    {
        public int StartingMoney { get; private set; }
        public int HighMoneyCap { get; private set; }
        public int LowMoneyCap { get; private set; }
        public float ZPosition { get; private set; }
    }

    public class TerrainConfiguration
    {
        /// <summary>Cells per colour chunk; divides the map size.</summary>
        public int TerrainChunkWidth { get; private set; }
        public int TerrainChunkHeight { get; private set; }
        /// <summary>Cells along each chunk edge that blend with the neighbours.</summary>
        public int TerrainNoiseZoneWidth { get; private set; }
        public int TerrainNoiseZoneHeight { get; private set; }
        public bool IsBilinearInterpolationEnabled { get; private set; }
    }

    public class MinimapConfiguration
    {
        public bool IsEnabled { get; private set; }
        public Vector2 PlayerIconRenderSize { get; private set; }
        public Vector2 GarageIconRenderSize { get; private set; }
        public Vector2 MissionIconRenderSize { get; private set; }
        /// <summary>Share of the map (UV width) shown when zoomed in.</summary>
        public float ZoomedIn { get; private set; }
        public float ZoomedOut { get; private set; }
        /// <summary>Milliseconds.</summary>
        public float ZoomAnimationTime { get; private set; }
    }

    public class GenerationConfiguration
    {
        public float SkyscraperPerlinMultiplier { get; private set; }
        public float CommercialPerlinMultiplier { get; private set; }
        public float BuildingTypeNoiseZonePerlinCap { get; private set; }
        /// <summary>Cells of the band between two building zones.</summary>
        public float BuildingTypeNoiseZoneSize { get; private set; }
    }

    public class MissionsConfiguration
    {
        /// <summary>World units (cells) per side of a mission spawn chunk.</summary>
        public int MissionSpawnChunkSize { get; private set; }
        public int MissionsPerChunk { get; private set; }
        /// <summary>Milliseconds the player stays in a chunk before its missions spawn.</summary>
        public int MissionSpawnChunkDelayTime { get; private set; }
        public MissionsCoreConfiguration Core { get; private set; }
        public TimeTrialConfiguration TimeTrial { get; private set; }
        public CollectionConfiguration Collection { get; private set; }
        public WagerRaceConfiguration WagerRace { get; private set; }
    }

    public class MissionsCoreConfiguration
    {
        public int MoneyRoundFactor { get; private set; }
        public MissionsTimeConfiguration Time { get; private set; }
    }

    public class MissionsTimeConfiguration
    {
        public MissionsTimeDifficultyConfiguration Easy { get; private set; }
        public MissionsTimeDifficultyConfiguration Medium { get; private set; }
        public MissionsTimeDifficultyConfiguration Hard { get; private set; }
        /// <summary>Mission times are rounded up to a multiple of this (milliseconds).</summary>
        public int RoundFactor { get; private set; }
        /// <summary>The car MaxSpeed at which mission times are not scaled.</summary>
        public float BaseSpeed { get; private set; }
    }

    public class TimeTrialConfiguration
    {
        public TimeTrialDifficultyConfiguration Easy { get; private set; }
        public TimeTrialDifficultyConfiguration Medium { get; private set; }
        public TimeTrialDifficultyConfiguration Hard { get; private set; }
        public Vector2 DestinationIconRenderSize { get; private set; }
    }

    public class CollectionConfiguration
    {
        public CollectionDifficultyConfiguration Easy { get; private set; }
        public CollectionDifficultyConfiguration Medium { get; private set; }
        public CollectionDifficultyConfiguration Hard { get; private set; }
        public Vector2 DestinationIconRenderSize { get; private set; }
    }

    public class WagerRaceConfiguration
    {
        public WagerRaceDifficultyConfiguration Easy { get; private set; }
        public WagerRaceDifficultyConfiguration Medium { get; private set; }
        public WagerRaceDifficultyConfiguration Hard { get; private set; }
        public float OddsMultiplierRoundFactor { get; private set; }
        public Vector2 DestinationIconRenderSize { get; private set; }
    }
    #endregion
}
