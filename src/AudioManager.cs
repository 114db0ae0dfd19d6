using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public Dictionary<string, AudioFile> LoadedFiles = new Dictionary<string, AudioFile>();
    public Dictionary<string, AudioGroup> AudioGroups = new Dictionary<string, AudioGroup>();

    private List<AudioSource> _SFXSources = new List<AudioSource>(); //AudioSource for SFX.
    private List<AudioSource> _PausedSFXSources = new List<AudioSource>();

    private bool _DetectedMusicStopped = true;

    public class MusicFinishedEventArgs : EventArgs
    {
        public AudioClip Clip { get; private set; }
        public MusicFinishedEventArgs(AudioClip clip) { this.Clip = clip; }
    }

    void OnMusicFinished(MusicFinishedEventArgs e)
    {
        EventHandler<MusicFinishedEventArgs> handler = MusicFinished;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public event EventHandler<MusicFinishedEventArgs> MusicFinished;

    private AudioSource _MusicSource; //AudioSource for music.

    //Used for singleton: other scripts may call the instance of this class.
    private static AudioManager _Instance;
    /// <summary>
    /// Looks the instance up lazily, so it is null until an AudioManager exists in the scene.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.FindObjectOfType<AudioManager>();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Must run before any play, stop or volume call, since _MusicSource is created here. Returns
    /// false on any failure, with the text kept for the Preloader.
    /// </summary>
    public bool Initialize()
    {
        try
        {
            //Initialize variables.
            _MusicSource = Instance.gameObject.AddComponent<AudioSource>();
            _MusicSource.loop = true;
            // The setting may be stored as another type, hence the conversion.
            _MusicSource.volume = Convert.ToSingle(SettingsManager.Instance.Settings[Constants.Settings.MusicVolume]); //Read from settings when starting up.

            return ParseAudioFiles(); //Initialization success depends on this method.
        }
        catch (Exception e)
        {
            Preloader.ExceptionMessage = e.ToString(); //In case the game is loading in the Preloader, catch this exception and show it to the user.

            return false;
        }
    }

    //Play a background track.
    public void PlayMusic(AudioClip clip, bool shouldLoop = true)
    {
        this._DetectedMusicStopped = false;

        _MusicSource.clip = clip;
        _MusicSource.loop = shouldLoop;

        _MusicSource.Play();
    }

    public void StopMusic()
    {
        _MusicSource.Stop();
    }

    public void PauseMusic()
    {
        _MusicSource.Pause();
    }

    public void UnPauseMusic()
    {
        _MusicSource.UnPause();
    }

    //Play a SFX sound.
    public AudioSource PlaySFX(AudioClip clip, bool shouldLoop = false, float volume = -1.0f)
    {
        //Should we get a new audio source? Find one that is not playing sound currently.
        AudioSource audioSource = _SFXSources.FirstOrDefault(x => !x.isPlaying);

        //No SFX sound is free.
        if (audioSource == null)
        {
            audioSource = Instance.gameObject.AddComponent<AudioSource>();
            _SFXSources.Add(audioSource);
        }

        // Stopping first clears a looping clip left on a reused source before the new settings
        // apply.
        audioSource.Stop();

        //Initialize volume.
        if (volume < 0.0f || volume > 1.0f)
        {
            audioSource.volume = Convert.ToSingle(SettingsManager.Instance.Settings[Constants.Settings.SFXVolume]); //Read from settings.
        }
        else
        {
            audioSource.volume = volume;
        }

        if(shouldLoop)
        {
            audioSource.loop = true;
            audioSource.clip = clip;
            audioSource.Play();
        }
        else
        {
            // PlayOneShot leaves audioSource.clip unchanged, so StopSFX and StopFile, which match
            // on clip, only find sources started with shouldLoop true.
            audioSource.PlayOneShot(clip);
        }

        return audioSource;
    }

    //Pause a SFX sound.
    public void PauseSFX(AudioSource sourceToPause)
    {
        // Iterates a copy because the list is changed inside the loop; break then ends after the
        // first match.
        List<AudioSource> snapshot = _SFXSources.ToList();
        foreach (AudioSource source in snapshot)
        {
            if (sourceToPause == source && !IsSFXPaused(source))
            {
                source.Pause();
                _SFXSources.Remove(source);
                _PausedSFXSources.Add(source);

                break;
            }
        }
    }

    //Is a sound paused
    public bool IsSFXPaused(AudioSource source)
    {
        foreach (AudioSource pausedSource in this._PausedSFXSources)
        {
            if(pausedSource == source)
            {
                return true;
            }
        }
        return false;
    }

    //Resume paused SFX sounds.
    public void UnPauseSFX(AudioSource sourceToResume)
    {
        List<AudioSource> snapshot = _PausedSFXSources.ToList();
        foreach (AudioSource source in snapshot)
        {
            if (sourceToResume == source)
            {
                source.UnPause();
                // Moves the source back into the pool so PlaySFX may reuse it once it finishes.
                _PausedSFXSources.Remove(sourceToResume);
                _SFXSources.Add(sourceToResume);
                break;
            }
        }
    }

    //Stop playing a SFX source.
    public void StopSFX(AudioSource source)
    {
        List<AudioSource> snapshot = _SFXSources.ToList();
        foreach (AudioSource pooledSource in snapshot)
        {
            // The match is by clip, not by source, so any source sharing the clip triggers
            // stopping the source passed in. The source is dropped from the pool and destroyed,
            // so PlaySFX adds a new one when needed.
            if (pooledSource.clip == source.clip)
            {
                source.Stop();
                if (_SFXSources.Remove(source))
                {
                    Destroy(source);
                }
                break;
            }
        }
    }

    //Set variables.
    public void SetMusicVolume(float volume, bool overwrite = false) //1.0f max, 0.0f min.
    {
        _MusicSource.volume = volume;

        // Without overwrite the change is live only; Initialize and PlaySFX read the stored value
        // later.
        if (overwrite)
        {
            SettingsManager.Instance.Settings[Constants.Settings.MusicVolume] = volume;
            SettingsManager.Instance.WriteSettings(); //Writes the settings to the file.
        }
    }

    public void SetSFXVolume(float volume, bool overwrite = false)
    {
        // Only sources in the pool are changed; paused sources keep their old volume, and new ones
        // read the setting in PlaySFX.
        foreach (AudioSource source in _SFXSources)
        {
            source.volume = volume;
        }

        if (overwrite)
        {
            SettingsManager.Instance.Settings[Constants.Settings.SFXVolume] = volume;
            SettingsManager.Instance.WriteSettings(); //Writes the settings to the file.
        }
    }

    //Get variables.
    public float GetMusicVolume() //1.0f max, 0.0f min.
    {
        return _MusicSource.volume;
    }

    /// <summary>
    /// Returns the saved value, which may differ from live sources after SetSFXVolume without
    /// overwrite.
    /// </summary>
    public float GetSFXVolume() //1.0f max, 0.0f min.
    {
        return Convert.ToSingle(SettingsManager.Instance.Settings[Constants.Settings.SFXVolume]);
    }

    //Shortcuts.
    public AudioSource PlayFile(AudioFile file, bool shouldLoop = false, float volume = -1.0f)
    {
        if(file != null)
        {
            if(file.Type == Constants.AudioType.SFX)
            {
                return PlaySFX(file.Clip, shouldLoop, volume);
            }
            else if(file.Type == Constants.AudioType.Music)
            {
                PlayMusic(file.Clip, shouldLoop);
            }
        }
        return null;
    }

    public void StopFile(AudioFile file)
    {
        if (file != null)
        {
            if (file.Type == Constants.AudioType.SFX)
            {
                List<AudioSource> snapshot = _SFXSources.ToList();
                foreach (AudioSource source in snapshot)
                {
                    if (source.clip == file.Clip)
                    {
                        StopSFX(source);
                        break;
                    }
                }
            }
            else if (file.Type == Constants.AudioType.Music)
            {
                StopMusic();
            }
        }
    }

    private AudioFile LoadFile(XElement elem)
    {
        // elem.Value is the resource path; a missing or non-audio resource yields a null clip
        // rather than an error.
        AudioClip clip = Resources.Load(elem.Value) as AudioClip;
        // A missing Type attribute or an unknown name throws, which the caller's catch turns into
        // false.
        Constants.AudioType type = (Constants.AudioType)Enum.Parse(typeof(Constants.AudioType), elem.Attribute("Type").Value);

        return new AudioFile(clip, type);
    }

    /// <summary>
    /// Needs the Resources asset "AudioFiles" with a UI element; a missing Misc element or ID
    /// attribute throws and makes the whole load fail. Duplicate IDs overwrite silently.
    /// </summary>
    private bool ParseAudioFiles()
    {
        try
        {
            TextAsset textAsset = (TextAsset)Resources.Load("AudioFiles");

            //Read the text from the file, using LINQ.
            XDocument xmlDocument = XDocument.Parse(textAsset.text);

            //Menus that are built-in.
            var uiElem = xmlDocument.Root.Element("UI");
            if (uiElem != null)
            {
                LoadedFiles[Constants.UIButtonSelectAudioID] = LoadFile(uiElem.Element("ButtonSelect"));
                LoadedFiles[Constants.UIButtonBackAudioID] = LoadFile(uiElem.Element("ButtonBack"));
                LoadedFiles[Constants.UIButtonFocusAudioID] = LoadFile(uiElem.Element("ButtonFocus"));
                LoadedFiles[Constants.UIButtonInactiveSelectAudioID] = LoadFile(uiElem.Element("ButtonInactiveSelect"));
                LoadedFiles[Constants.UIButtonInactiveFocusAudioID] = LoadFile(uiElem.Element("ButtonInactiveFocus"));

                LoadedFiles[Constants.UIPageTransToAudioID] = LoadFile(uiElem.Element("PageTransTo"));
                LoadedFiles[Constants.UIPageTransFromAudioID] = LoadFile(uiElem.Element("PageTransFrom"));
                LoadedFiles[Constants.UIPageTransBackToAudioID] = LoadFile(uiElem.Element("PageTransBackTo"));
                LoadedFiles[Constants.UIPageTransBackFromAudioID] = LoadFile(uiElem.Element("PageTransBackFrom"));

                //Load audio files outside of audio group.
                //Get a list of audio nodes.
                var audioNodes = xmlDocument.Root.Element("Misc").Elements("AudioFile");
                foreach (var audioNode in audioNodes)
                {
                    string ID = audioNode.Attribute("ID").Value;

                    LoadedFiles[ID] = LoadFile(audioNode);
                }

                //Load audio groups.
                //Get a list of audio group nodes.
                var audioGroupNodes = xmlDocument.Root.Elements("AudioGroup");
                foreach (XElement audioGroupNode in audioGroupNodes)
                {
                    string groupID = audioGroupNode.Attribute("ID").Value;

                    Dictionary<string, AudioFile> fileList = new Dictionary<string, AudioFile>();

                    //Get a list of descendant audio nodes.
                    var audioDescendantNodes = audioGroupNode.Descendants("AudioFile");

                    //There should be a unique ID attribute for each audio node.
                    foreach (var audioFileNode in audioDescendantNodes) //Load audio file.
                    {
                        string fileID = audioFileNode.Attribute("ID").Value;
                        fileList[fileID] = LoadFile(audioFileNode);
                    }

                    AudioGroups[groupID] = new AudioGroup(groupID, fileList);
                }

                return true;
            }
            else
            {
                Debug.LogError("ERROR: The UI audio element was null, the XML is malformed.");
                return false;
            }
        }
        catch(Exception e)
        {
            Debug.LogError("ERROR: Caught an exception when parsing audio files. The exception is: " + e);
            return false;
        }
    }

    private void Update()
    {
        // Fires MusicFinished once per stop: the flag is set by PlayMusic and cleared here, so a
        // looping track never fires it, while Stop, Pause or a non-looping end all count as
        // finished.
        if(!this._MusicSource.isPlaying && !this._DetectedMusicStopped)
        {
            this.OnMusicFinished(new MusicFinishedEventArgs(this._MusicSource.clip));
            this._DetectedMusicStopped = true;
        }
    }
}
