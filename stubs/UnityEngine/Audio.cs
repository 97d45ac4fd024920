// Stand-in for the Unity engine's audio: clips hold their samples, a source plays by advancing its
// time with the frames (no sound device), and a mixer keeps the values it is set to.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data = Array.Empty<float>();
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { objName = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        /// <summary>Writes interleaved samples starting at the given sample frame.</summary>
        public bool SetData(float[] values, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(values, 0, data, start, Math.Min(values.Length, data.Length - start));
            return true;
        }

        /// <summary>Reads interleaved samples starting at the given sample frame; past the end reads
        /// silence.</summary>
        public bool GetData(float[] values, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Clear(values);
            if (start < data.Length && start >= 0) Array.Copy(data, start, values, 0, Math.Min(values.Length, data.Length - start));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float t;
        /// <summary>Clips started by PlayOneShot with their volume, newest last.</summary>
        [NonSerialized] public readonly List<(AudioClip clip, float volume)> oneShots = new List<(AudioClip, float)>();

        public bool isPlaying => playing && !paused;
        public float time { get => t; set => t = Mathf.Clamp(value, 0, clip ? clip.length : 0); }

        public void Play()
        {
            if (!clip) return;
            playing = true; paused = false; t = 0;
        }
        public void Stop() { playing = false; paused = false; t = 0; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip c, float volumeScale) => oneShots.Add((c, volumeScale));

        internal void Advance(float dt)
        {
            if (!isPlaying || !enabled || !go.activeInHierarchy) return;
            t += dt;
            if (t < clip.length) return;
            if (loop && clip.length > 0) t %= clip.length;
            else Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
