using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the pool of car templates (inactive copies of the car prefab) that the player car is
/// copied from.
/// </summary>
public class CarsManager : MonoBehaviour
{
    #region Variables: Private
    private const int LowEndCarsCount = 3;

    private static CarsManager _Instance;
    #endregion

    #region Properties: Public
    public static CarsManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<CarsManager>();
            }

            return _Instance;
        }
    }

    /// <summary>
    /// The low-end car templates; GameManager.SetPlayerCar copies one of them into play.
    /// </summary>
    public List<GameObject> LowEndCars { get; private set; } = new List<GameObject>();
    #endregion

    #region Methods: Public
    /// <summary>
    /// Destroys the previous pool and makes a new one of inactive car templates under this object.
    /// </summary>
    public void RegenerateCars()
    {
        foreach (GameObject car in LowEndCars)
        {
            Destroy(car);
        }

        LowEndCars.Clear();

        for (int i = 0; i < LowEndCarsCount; i++)
        {
            GameObject car = Instantiate(GameController.Instance.CarPrefab, transform);
            car.SetActive(false);
            LowEndCars.Add(car);
        }
    }
    #endregion
}
