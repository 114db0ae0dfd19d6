using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's colours, read from the Resources data file "Colours": Colour elements (ID, R, G, B
/// from 0 to 255) at the root, and ColourGroup elements (ID) holding Colour elements.
/// </summary>
public class ColoursManager
{
    #region Singleton
    private static ColoursManager _Instance;
    public static ColoursManager Instance => _Instance ??= new ColoursManager();
    #endregion

    #region Properties
    public Dictionary<string, ColourEntry> Colours { get; private set; } = new Dictionary<string, ColourEntry>();
    public Dictionary<string, ColourGroup> ColourGroups { get; private set; } = new Dictionary<string, ColourGroup>();
    #endregion

    #region Loading
    /// <summary>
    /// Reads the data file; on failure stores the exception for the Preloader and returns false.
    /// </summary>
    public bool Load()
    {
        try
        {
            TextAsset textAsset = Resources.Load("Colours") as TextAsset;
            XElement root = XDocument.Parse(textAsset.text).Root;

            Colours = root.Elements("Colour").Select(ParseEntry).ToDictionary(entry => entry.ID);
            ColourGroups = root.Elements("ColourGroup")
                .Select(group => new ColourGroup(group.Attribute("ID").Value, group.Elements("Colour").Select(ParseEntry).ToList()))
                .ToDictionary(group => group.ID);
            return true;
        }
        catch (Exception e)
        {
            Preloader.ExceptionMessage = e.ToString();
            return false;
        }
    }

    private static ColourEntry ParseEntry(XElement elem)
    {
        float Channel(string name) => int.Parse(elem.Attribute(name).Value, CultureInfo.InvariantCulture) / 255f;
        return new ColourEntry(elem.Attribute("ID").Value, new Color(Channel("R"), Channel("G"), Channel("B"), 1f));
    }
    #endregion
}
