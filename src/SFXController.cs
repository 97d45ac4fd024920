using UnityEngine;

/// <summary>
/// Persistent singleton that plays the interface and player sounds once each, at the player's
/// sound volume.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SFXController : MonoBehaviour
{
    public static SFXController instance;

    public AudioClip buttonSFX;
    public AudioClip hurtSFX;
    public AudioClip shotSFX;

    AudioSource source;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        source = GetComponent<AudioSource>();
    }

    public void PlayButtonSFX()
    {
        source.PlayOneShot(buttonSFX, InfoController.instance.soundVolume);
    }

    public void PlayHurtSFX()
    {
        source.PlayOneShot(hurtSFX, InfoController.instance.soundVolume);
    }

    public void PlayShotSFX()
    {
        source.PlayOneShot(shotSFX, InfoController.instance.soundVolume);
    }
}
