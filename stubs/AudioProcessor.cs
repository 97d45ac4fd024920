// Stand-in for the third-party AudioProcessor script (beat detection): each frame it reads the
// spectrum of what its AudioSource plays (AudioSource.GetSpectrumData), hands its callbacks a short
// spectrum of band levels and reports a beat when the bass energy jumps over its recent average.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioProcessor : MonoBehaviour
{
    public interface AudioCallbacks
    {
        void onOnbeatDetected();
        void onSpectrum(float[] spectrum);
    }

    const int fftSize = 1024;               // samples, about 23 ms at 44.1 kHz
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
    readonly float[] bins = new float[fftSize / 2];
    readonly float[] spectrum = new float[bandCount];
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
        source.GetSpectrumData(bins, 0, FFTWindow.Hanning);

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

    /// <summary>The amplitude of the sound in bins [from, to): a full-scale sine gives about 1.
    /// The Hann window keeps 3/8 of a sine's power, so a sine of amplitude A leaves A * A * 3/32
    /// over the bins.</summary>
    float Level(int from, int to)
    {
        float power = 0f;
        for (int k = from; k < to && k < bins.Length; k++)
        {
            power += bins[k] * bins[k];
        }
        return Mathf.Sqrt(power * 32f / 3f);
    }
}
