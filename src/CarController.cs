using UnityEngine;

/// <summary>
/// The player car's driving values; each mission reads MaxSpeed to size its time.
/// </summary>
public class CarController : MonoBehaviour
{
    public float MaxSpeed;
}
