using System;
using UnityEngine;

/// <summary>
/// The start of the program: in Awake, before any Start, loads the configuration, settings and
/// colours, then initializes the audio, buildings and streets managers. On the first failure it
/// logs the error and disables GameManager, so its Start never generates a city.
/// </summary>
public class Preloader : MonoBehaviour
{
    /// <summary>
    /// What the failing manager stored, or a message naming it.
    /// </summary>
    public static string ExceptionMessage;

    private void Awake()
    {
        ExceptionMessage = null;
        var steps = new (string Name, Func<bool> Load)[]
        {
            ("configuration", () => ConfigurationManager.Instance.Load()),
            ("settings", () => SettingsManager.Instance.Load()),
            ("colours", () => ColoursManager.Instance.Load()),
            ("audio", () => AudioManager.Instance.Initialize()),
            ("buildings", () => BuildingsManager.Instance.Initialize()),
            ("streets", () => StreetsManager.Instance.Initialize())
        };

        foreach (var step in steps)
        {
            if (!step.Load())
            {
                ExceptionMessage ??= $"Failed to load the {step.Name}.";
                Debug.LogError($"ERROR: Failed to load the {step.Name}, the game cannot start. {ExceptionMessage}");
                GameManager.Instance.enabled = false;
                return;
            }
        }
    }
}
