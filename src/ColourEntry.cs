using UnityEngine;

/// <summary>
/// A named colour of the colours data file.
/// </summary>
public class ColourEntry
{
    public string ID { get; private set; }
    public Color Colour { get; private set; }

    public ColourEntry(string id, Color colour)
    {
        ID = id;
        Colour = colour;
    }
}
