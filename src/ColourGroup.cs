using System.Collections.Generic;

/// <summary>
/// A named group of colours, for example the grass shades of the terrain chunks.
/// </summary>
public class ColourGroup
{
    public string ID { get; private set; }
    public List<ColourEntry> Entries { get; private set; }

    public ColourGroup(string id, List<ColourEntry> entries)
    {
        ID = id;
        Entries = entries;
    }

    /// <summary>
    /// Picks one entry with the seeded Randomizer, so one seed gives the same colours.
    /// </summary>
    public ColourEntry GetRandomColourEntry()
    {
        return Entries[Randomizer.RNG.Next(0, Entries.Count)];
    }
}
