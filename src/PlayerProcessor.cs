/*
 * Links the music to gameplay. Once the AudioSource starts playing, it enables the AudioProcessor
 * and registers for its callbacks, after which each frame tracks how much of the clip has played.
 * Beat callbacks make the Shooter fire and the EnemyGenerator spawn and charge enemies. Spectrum
 * callbacks drive two mirrored bar columns under holder.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class PlayerProcessor : MonoBehaviour , AudioProcessor.AudioCallbacks
{
    public static PlayerProcessor instance;
    
    public Transform holder;
    public GameObject spectrumObj;
    public bool bossFight;
    
    private AudioProcessor processor;
    private AudioSource source;
    List<Transform> spectrumTransR = new List<Transform>();
    List<Transform> spectrumTransL = new List<Transform>();
    public Vector3 localStartPos = Vector3.zero;
    
    bool generated;
    bool started;

    public Transform songProgress;
    public float percentDone;
    public float scorePercentDone;
    float songPlayedTime;

    Shooter playerShooter;
    


    void Awake()
    {
        instance = this;
    }
    
    void Start()
    {
        songPlayedTime = 0f;
        if(FindObjectOfType<Shooter>())
        {
            playerShooter = FindObjectOfType<Shooter>();
        }
        source = GetComponent<AudioSource>();
        processor = GetComponent<AudioProcessor>();
        processor.enabled = false;
    }

    void Update()
    {
        // Start leaves the processor disabled so analysis begins with actual playback; the started
        // flag keeps the callback from being registered twice.
        if (!started && source.isPlaying)
        {
            processor.enabled = true;
            processor.addAudioCallback(this);
            processor.StartProcessor();
            started = true;
        }
        else if(started && source.isPlaying)
        {
            // Time advances only while the source is playing, so a paused AudioSource freezes
            // progress; 30 s played of a 120 s clip gives 0.25.
            songPlayedTime += Time.deltaTime;
            percentDone = songPlayedTime / source.clip.length;

            songProgress.localScale = new Vector3(1, percentDone, 1);

            if (!InfoController.instance.isInPractice)
            {
                // In practice runs, scorePercentDone keeps its last value while percentDone goes
                // on.
                scorePercentDone = songPlayedTime / source.clip.length;
            }
        }
    }

    public void onOnbeatDetected()
    {
        if (playerShooter != null)
        {
            playerShooter.Shoot();
            playerShooter.Release();
            playerShooter.RegularShooting(true);
        }

        if(EnemyGenerator.instance != null)
        {
            EnemyGenerator.instance.Spawn();
            ChargeEnemies();
        }

        
    }

    public void onSpectrum(float[] spectrum)
    {
        if(holder == null)
        {
            return;
        }

        // The first spectrum builds one bar per bin on each side, with bin i placed i units along
        // z. Right bars sit at +x turned 180° and left bars are mirrored at -x. Later spectra must
        // be no longer than this first one, because the bars are indexed by bin.
        if (!generated)
        {
            for (int i = 0; i < spectrum.Length; i++)
            {
                GameObject go = Instantiate(spectrumObj, transform.position, Quaternion.identity);
                go.transform.SetParent(holder);
                go.transform.localPosition = new Vector3(localStartPos.x, localStartPos.y, i + localStartPos.z);
                go.transform.localEulerAngles = new Vector3(0, 180, 0);
                spectrumTransR.Add(go.transform);
            }

            for (int i = 0; i < spectrum.Length; i++)
            {
                GameObject go = Instantiate(spectrumObj, transform.position, Quaternion.identity);
                go.transform.SetParent(holder);
                go.transform.localPosition = new Vector3(-localStartPos.x, localStartPos.y, i + localStartPos.z);
                go.transform.localEulerAngles = new Vector3(0, 0, 0);
                spectrumTransL.Add(go.transform);
            }

            generated = true;
        }

        for (int i = 0; i < spectrum.Length; i++)
        {
            // Heights are scaled by 25 and rounded to tenths: a bin value of 0.1234 gives
            // round(30.85)/10 = 3.1.
            float height = (Mathf.Round(spectrum[i] * 250)/10);
            spectrumTransR[i].localScale = new Vector3(1, height, 1);
            spectrumTransL[i].localScale = new Vector3(1, height, 1);
        }
    }

    public static void ChargeEnemies()
    {
        if(EnemyGenerator.instance.enemies.Count == 0)
        {
            return;
        }

        foreach (GameObject i in EnemyGenerator.instance.enemies)
        {
            // Destroyed enemies left in the list compare equal to null and are skipped.
            if (i != null)
            {
                i.GetComponent<Enemy>().Charge();
                i.GetComponent<Enemy>().BeatLowerTime();
            }
        }
    }
}
