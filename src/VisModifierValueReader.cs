using NAudio.Dsp;
using UnityEngine;

/// <summary>
/// Reads the level of one frequency band of a playing source each frame. value runs from 0
/// (silence, or the source not playing) to maxControllerValue (a loud sound in the band). For
/// example, a full-scale 60 Hz tone gives about maxControllerValue on a 20-250 Hz reader and
/// about 0 on a 2-20 kHz one.
/// </summary>
public class VisModifierValueReader : MonoBehaviour
{
    #region Variables
        public AudioSource source;
        public float minFrequency = 20f;
        public float maxFrequency = 250f;
        public float sensitivity = 1f;
        public float maxControllerValue = 1f;
        public float value;

        private const int fftExponent = 10;
        private const int fftSize = 1 << fftExponent;
        private Complex[] fft = new Complex[fftSize];
        private float[] samples;
    #endregion

    #region Main Functions
        void Awake()
        {
            if(source == null)
            {
                source = GetComponent<AudioSource>();
            }
        }

        void Update()
        {
            if(source == null || source.clip == null || !source.isPlaying)
            {
                value = 0f;
                return;
            }
            value = Mathf.Clamp(BandLevel(source.clip) * sensitivity * maxControllerValue, 0f, maxControllerValue);
        }
    #endregion

    #region Helper Functions
        /// <summary>
        /// The amplitude of the band in the last fftSize sample frames before the play position: a
        /// full-scale sine in the band gives about 1. The forward FFT divides by its size and the
        /// Hann window keeps 3/8 of a sine's power, so a sine of amplitude A leaves A * A * 3/32
        /// over the positive bins.
        /// </summary>
        float BandLevel(AudioClip clip)
        {
            int channels = Mathf.Max(1, clip.channels);
            if(samples == null || samples.Length != fftSize * channels)
            {
                samples = new float[fftSize * channels];
            }
            int end = Mathf.Min((int)(source.time * clip.frequency), clip.samples);
            int start = Mathf.Max(0, end - fftSize);
            clip.GetData(samples, start);

            for(int i = 0; i < fftSize; i++)
            {
                float sum = 0f;
                if(start + i < end)
                {
                    for(int c = 0; c < channels; c++)
                    {
                        sum += samples[i * channels + c];
                    }
                }
                float window = 0.5f - 0.5f * Mathf.Cos(2f * Mathf.PI * i / (fftSize - 1));
                fft[i].X = sum / channels * window;
                fft[i].Y = 0f;
            }
            FastFourierTransform.FFT(true, fftExponent, fft);

            // The bins nearest the band's ends and those between; the DC bin is left out.
            float binHz = (float)clip.frequency / fftSize;
            int from = Mathf.Clamp(Mathf.RoundToInt(minFrequency / binHz), 1, fftSize / 2 - 1);
            int to = Mathf.Clamp(Mathf.RoundToInt(maxFrequency / binHz), from, fftSize / 2 - 1);
            float power = 0f;
            for(int k = from; k <= to; k++)
            {
                power += fft[k].X * fft[k].X + fft[k].Y * fft[k].Y;
            }
            return Mathf.Sqrt(power * 32f / 3f);
        }
    #endregion
}
