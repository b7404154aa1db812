// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): sound state kept, no sound output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Clip data is only its length: make one with AudioClip.Create(name, samples, channels, frequency, false).</summary>
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    /// <summary>Playing lasts the clip's length on unscaled (real-time) clock, or forever when looping; one-shots count as playing too.</summary>
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        /// <summary>As in Unity, assigning a clip stops the clip playing and rewinds it.</summary>
        public AudioClip clip { get { return _clip; } set { _clip = value; _playing = false; _stoppedSamples = 0; } }
        public float volume = 1f;
        public bool loop;
        bool _playing;
        float _startAt, _oneShotEnd = -1f;
        int _stoppedSamples;

        static float Now { get { return Time.realtimeSinceStartup; } }
        bool ClipPlaying { get { return _playing && clip != null && (loop || Now - _startAt < clip.length); } }
        public bool isPlaying { get { return ClipPlaying || Now < _oneShotEnd; } }

        public void Play()
        {
            float from = !_playing && clip != null && clip.frequency > 0 ? (float)_stoppedSamples / clip.frequency : 0f;
            _startAt = Now - from;
            _playing = true;
            _stoppedSamples = 0;
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) _oneShotEnd = Math.Max(_oneShotEnd, Now + clip.length);
        }
        public void Stop() { _playing = false; _stoppedSamples = 0; _oneShotEnd = -1f; }

        public int timeSamples
        {
            get
            {
                if (!ClipPlaying) return _playing ? 0 : _stoppedSamples;
                float t = Now - _startAt;
                if (loop && clip.length > 0f) t %= clip.length;
                return Math.Min((int)(t * clip.frequency), clip.samples);
            }
            set
            {
                if (ClipPlaying) _startAt = Now - (float)value / clip.frequency;
                else { _playing = false; _stoppedSamples = value; }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values set; currentSnapshot is the last snapshot transitioned to (outside Unity's API, for the host).</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        public AudioMixerSnapshot currentSnapshot { get; internal set; }
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; private set; }
        public AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public void TransitionTo(float timeToReach) { audioMixer.currentSnapshot = this; }
    }
}
