using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A named group of audio files, for example the ambient music tracks.
/// </summary>
public class AudioGroup
{
    public string ID { get; private set; }
    public Dictionary<string, AudioFile> Files { get; private set; }

    public AudioGroup(string id, Dictionary<string, AudioFile> files)
    {
        ID = id;
        Files = files;
    }

    /// <summary>
    /// Picks one file of the group with the seeded Randomizer.
    /// </summary>
    public AudioFile GetRandomFile()
    {
        return Files.Values.ElementAt(Randomizer.RNG.Next(0, Files.Count));
    }
}
