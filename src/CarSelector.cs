using UnityEngine;

/// <summary>
/// The car selector of the UI; GameManager holds it, no member of it is called.
/// </summary>
public class CarSelector : MonoBehaviour
{
}
