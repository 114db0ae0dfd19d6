using UnityEngine;

/// <summary>
/// The debug menu of the UI; GameManager holds it, no member of it is called.
/// </summary>
public class DebugMenu : MonoBehaviour
{
}
