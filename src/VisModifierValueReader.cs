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

        private float[] spectrum = new float[512];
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
            value = Mathf.Clamp(BandLevel() * sensitivity * maxControllerValue, 0f, maxControllerValue);
        }
    #endregion

    #region Helper Functions
        /// <summary>
        /// The amplitude of the band in the source's spectrum: a full-scale sine in the band gives
        /// about 1. The Hann window keeps 3/8 of a sine's power, so a sine of amplitude A leaves
        /// A * A * 3/32 over the bins.
        /// </summary>
        float BandLevel()
        {
            source.GetSpectrumData(spectrum, 0, FFTWindow.Hanning);

            // The bins nearest the band's ends and those between; the DC bin is left out.
            float binHz = source.clip.frequency / 2f / spectrum.Length;
            int from = Mathf.Clamp(Mathf.RoundToInt(minFrequency / binHz), 1, spectrum.Length - 1);
            int to = Mathf.Clamp(Mathf.RoundToInt(maxFrequency / binHz), from, spectrum.Length - 1);
            float power = 0f;
            for(int k = from; k <= to; k++)
            {
                power += spectrum[k] * spectrum[k];
            }
            return Mathf.Sqrt(power * 32f / 3f);
        }
    #endregion
}
