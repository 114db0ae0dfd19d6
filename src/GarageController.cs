using UnityEngine;

/// <summary>
/// Marks a garage building with the type of cars it holds.
/// </summary>
public class GarageController : MonoBehaviour
{
    public Constants.CarType Type;
}
