using UnityEngine;

/// <summary>
/// An audio clip with its type (SFX or music).
/// </summary>
public class AudioFile
{
    public AudioClip Clip { get; private set; }
    public Constants.AudioType Type { get; private set; }

    public AudioFile(AudioClip clip, Constants.AudioType type)
    {
        Clip = clip;
        Type = type;
    }
}
