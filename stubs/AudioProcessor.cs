// Stand-in for the third-party AudioProcessor script (beat detection): each frame it reads the
// samples its AudioSource is playing, runs an FFT (NAudio.Dsp), hands its callbacks a short spectrum
// of band levels and reports a beat when the bass energy jumps over its recent average.
using System.Collections.Generic;
using NAudio.Dsp;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioProcessor : MonoBehaviour
{
    public interface AudioCallbacks
    {
        void onOnbeatDetected();
        void onSpectrum(float[] spectrum);
    }

    const int fftExponent = 10;
    const int fftSize = 1 << fftExponent;   // 1024 samples, about 23 ms at 44.1 kHz
    const int bandCount = 12;
    const float lowestBandHz = 30f;
    const float highestBandHz = 16000f;
    const float bassMaxHz = 150f;           // the low band the beats are taken from
    const int historyLength = 60;           // about one second of frames at 60 fps
    const float beatRatio = 2f;           // energy over this times the recent average is a beat
    const float minBeatLevel = 0.02f;       // bass amplitude below this never makes a beat
    const float minBeatGap = 0.22f;         // seconds

    readonly List<AudioCallbacks> callbacks = new List<AudioCallbacks>();
    readonly float[] history = new float[historyLength];
    readonly Complex[] fft = new Complex[fftSize];
    readonly float[] spectrum = new float[bandCount];
    readonly float[] mono = new float[fftSize];
    float[] samples;
    int historyCount;
    int historyIndex;
    float sinceBeat = minBeatGap;
    bool started;
    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void addAudioCallback(AudioCallbacks callback)
    {
        callbacks.Add(callback);
    }

    public void StartProcessor()
    {
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }
        started = true;
        historyCount = 0;
        historyIndex = 0;
        sinceBeat = minBeatGap;
    }

    void Update()
    {
        if (!started || source == null || source.clip == null || !source.isPlaying)
        {
            return;
        }
        sinceBeat += Time.deltaTime;

        AudioClip clip = source.clip;
        ReadWindow(clip);
        FastFourierTransform.FFT(true, fftExponent, fft);

        float binHz = (float)clip.frequency / fftSize;
        float top = Mathf.Min(highestBandHz, clip.frequency * 0.5f);
        for (int b = 0; b < bandCount; b++)
        {
            // Bands are spaced evenly on a log scale, each at least one bin wide.
            float fromHz = lowestBandHz * Mathf.Pow(top / lowestBandHz, (float)b / bandCount);
            float toHz = lowestBandHz * Mathf.Pow(top / lowestBandHz, (float)(b + 1) / bandCount);
            int from = Mathf.Max(1, Mathf.RoundToInt(fromHz / binHz));
            int to = Mathf.Max(from + 1, Mathf.RoundToInt(toHz / binHz));
            spectrum[b] = Mathf.Clamp01(Level(from, to));
        }
        float bass = Level(1, Mathf.Max(2, Mathf.RoundToInt(bassMaxHz / binHz) + 1));
        float energy = bass * bass;

        foreach (AudioCallbacks callback in callbacks.ToArray())
        {
            callback.onSpectrum(spectrum);
        }

        float average = 0f;
        for (int i = 0; i < historyCount; i++)
        {
            average += history[i];
        }
        if (historyCount > 0)
        {
            average /= historyCount;
        }
        history[historyIndex] = energy;
        historyIndex = (historyIndex + 1) % historyLength;
        if (historyCount < historyLength)
        {
            historyCount++;
        }

        if (bass >= minBeatLevel && energy > average * beatRatio && sinceBeat >= minBeatGap)
        {
            sinceBeat = 0f;
            foreach (AudioCallbacks callback in callbacks.ToArray())
            {
                callback.onOnbeatDetected();
            }
        }
    }

    /// <summary>Fills the FFT buffer with the Hann-windowed mono samples of the fftSize sample frames
    /// that end at the source's play position.</summary>
    void ReadWindow(AudioClip clip)
    {
        int channels = Mathf.Max(1, clip.channels);
        if (samples == null || samples.Length != fftSize * channels)
        {
            samples = new float[fftSize * channels];
        }
        int end = Mathf.Min((int)(source.time * clip.frequency), clip.samples);
        int start = Mathf.Max(0, end - fftSize);
        clip.GetData(samples, start);
        for (int i = 0; i < fftSize; i++)
        {
            float sum = 0f;
            for (int c = 0; c < channels; c++)
            {
                sum += samples[i * channels + c];
            }
            mono[i] = start + i < end ? sum / channels : 0f;
        }
        for (int i = 0; i < fftSize; i++)
        {
            float window = 0.5f - 0.5f * Mathf.Cos(2f * Mathf.PI * i / (fftSize - 1));
            fft[i].X = mono[i] * window;
            fft[i].Y = 0f;
        }
    }

    /// <summary>The amplitude of the sound in bins [from, to): a full-scale sine gives about 1.
    /// The forward FFT divides by its size, and the Hann window keeps 3/8 of a sine's power, so a
    /// sine of amplitude A leaves A * A * 3/32 over the positive bins.</summary>
    float Level(int from, int to)
    {
        float power = 0f;
        for (int k = from; k < to && k < fftSize / 2; k++)
        {
            power += fft[k].X * fft[k].X + fft[k].Y * fft[k].Y;
        }
        return Mathf.Sqrt(power * 32f / 3f);
    }
}
