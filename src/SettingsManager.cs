using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The player's settings (keys in Constants.Settings), kept in Settings.xml under
/// Application.persistentDataPath.
/// </summary>
public class SettingsManager
{
    #region Singleton
    private static SettingsManager _Instance;
    public static SettingsManager Instance => _Instance ??= new SettingsManager();
    #endregion

    #region Properties
    public Dictionary<string, object> Settings { get; private set; } = new Dictionary<string, object>();

    private static string FilePath => Path.Combine(Application.persistentDataPath, "Settings.xml");
    #endregion

    #region Loading and saving
    /// <summary>
    /// Sets the defaults, then reads the values saved in the settings file, if there is one. On
    /// failure stores the exception for the Preloader and returns false.
    /// </summary>
    public bool Load()
    {
        try
        {
            Settings = new Dictionary<string, object>
            {
                [Constants.Settings.MusicVolume] = 1.0f,
                [Constants.Settings.SFXVolume] = 1.0f
            };

            if (File.Exists(FilePath))
            {
                foreach (XElement elem in XDocument.Load(FilePath).Root.Elements())
                {
                    Settings[elem.Name.LocalName] = float.Parse(elem.Value, CultureInfo.InvariantCulture);
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Preloader.ExceptionMessage = e.ToString();
            return false;
        }
    }

    /// <summary>
    /// Writes the settings to the file.
    /// </summary>
    public void WriteSettings()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        new XDocument(new XElement("Settings",
            Settings.Select(setting => new XElement(setting.Key, Convert.ToString(setting.Value, CultureInfo.InvariantCulture)))))
            .Save(FilePath);
    }
    #endregion
}
