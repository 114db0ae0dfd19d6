// Stand-in for the Unity engine: audio clips and sources (playing is timed by the clip's length; nothing is heard).
namespace UnityEngine
{
    /// <summary>A sound asset.</summary>
    public class AudioClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public float length { get; internal set; }
    }

    /// <summary>Plays clips: isPlaying stays true while a clip plays (always while looping) and is not paused or stopped.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        private bool _Playing, _ClipPlaying, _Paused;
        private float _EndTime, _LeftWhenPaused;

        public bool isPlaying => _Playing && !_Paused && ((_ClipPlaying && loop) || Time.time < _EndTime);

        public void Play()
        {
            if (clip == null)
            {
                return;
            }

            Begin(clip.length);
            _ClipPlaying = true;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                Begin(Mathf.Max(clip.length, isPlaying ? _EndTime - Time.time : 0f));
            }
        }

        private void Begin(float seconds)
        {
            _Playing = true;
            _Paused = false;
            _EndTime = Time.time + seconds;
        }

        public void Stop() => _Playing = _ClipPlaying = _Paused = false;

        public void Pause()
        {
            if (isPlaying)
            {
                _Paused = true;
                _LeftWhenPaused = _EndTime - Time.time;
            }
        }

        public void UnPause()
        {
            if (_Paused)
            {
                _Paused = false;
                _EndTime = Time.time + _LeftWhenPaused;
            }
        }
    }
}
