using UnityEngine;

/// <summary>
/// Holds the city generation settings and prefabs that the other classes read through the singleton instance.
/// </summary>
public class GameController : MonoBehaviour
{
    #region Variables: Public
    /// <summary>
    /// Read through the GameController instance by other classes, for example GameManager reaches
    /// the L-system drawer's city corner positions through it.
    /// </summary>
    public LSystem LSystem;
    public int CitySeed;
    public Vector2Int PerlinOffset;
    public int CityDensity;
    /// <summary>
    /// Zone sizes in percent of the city, set in Start: 15 percent skyscraper zone, 5 percent commercial zone.
    /// </summary>
    public int SkyscrapersZoneSizePercentage;
    public int CommercialZoneSizePercentage;
    public GameObject CarPrefab;
    public GameObject GarageBuildingPrefab;
    public GameObject DecorativeBuildingPrefab;
    public GameObject MinimapIconPrefab;
    #endregion
    
    #region Variables: Private
    /// <summary>
    /// Cached on first access to Instance so the scene search runs only until a GameController is
    /// found.
    /// </summary>
    private static GameController _Instance;
    #endregion

    #region Properties: Public
    public static GameController Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Stays null if the scene holds no GameController, so callers would then fail on
                // dereference.
                _Instance = FindObjectOfType<GameController>();
            }

            return _Instance;
        }
    }
    #endregion

    #region Methods: Private

    /// <summary>
    /// Only defines hardcoded variables.
    /// </summary>
    private void Start()
    {
        this.SkyscrapersZoneSizePercentage = 15;
        this.CommercialZoneSizePercentage = 5;
    }
    #endregion
}
