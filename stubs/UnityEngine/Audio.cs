// Stand-in for the Unity engine's audio: clips hold their samples, a source plays by advancing its
// time with the frames (no sound device) and hands over the spectrum of what it plays (an FFT with
// NAudio.Dsp), and a mixer keeps the values it is set to.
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

    public enum FFTWindow { Hanning }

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

        /// <summary>The magnitude spectrum of what the source plays: the forward FFT (divided by its
        /// size) of the Hann-windowed 2 * samples.Length sample frames of the channel that end at the
        /// play time. Bin k is k * frequency / (2 * samples.Length) Hz; nothing playing is silence.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples);
            if (!isPlaying) return;
            int size = samples.Length * 2, channels = Math.Max(1, clip.channels);
            int end = Math.Min((int)(t * clip.frequency), clip.samples), start = Math.Max(0, end - size);
            var frames = new float[size * channels];
            clip.GetData(frames, start);
            var fft = new NAudio.Dsp.Complex[size];
            for (int i = 0; i < size && start + i < end; i++)
                fft[i].X = frames[i * channels + channel] * (0.5f - 0.5f * (float)Math.Cos(2 * Math.PI * i / (size - 1)));
            NAudio.Dsp.FastFourierTransform.FFT(true, (int)Math.Log2(size), fft);
            for (int k = 0; k < samples.Length; k++) samples[k] = (float)Math.Sqrt(fft[k].X * fft[k].X + fft[k].Y * fft[k].Y);
        }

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
