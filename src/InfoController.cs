using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

/// <summary>
/// Persistent singleton: the player's settings (kept in PlayerPrefs), the song folders, what was
/// chosen to play, the decoded song, and the leaderboard figures read from the Steam stats.
/// </summary>
public class InfoController : MonoBehaviour
{
    public static InfoController instance;

    public enum GameMode { follow, dodge, fight }

    [Header("Settings")]
    public float musicVolume = 1f;
    public float soundVolume = 1f;
    public float mouseSensitivity = 1f;
    public bool invertMouse;
    public bool safemode;
    public bool showHand = true;
    public List<string> directories = new List<string>();

    [Header("Play")]
    public GameMode currentGamemode;
    public int difficulty = 1;
    public float customMultiplier = 1f;
    public int customSpeed = 10;
    public int customMinDistance = 8;
    public int customMaxDistance = 10;
    public int customLives = 5;
    public string path;
    public int loadMapLevel;
    public bool goToPracticeMode;
    public bool isInPractice;
    public bool justLoaded = true;
    public bool goToPlay;
    public AudioClip song;

    [Header("Stats")]
    public Leaderboard leaderboard = new Leaderboard();
    public int rankHolder;
    public float scoreHolder;
    public float scorePerRank = 5000000f;

    [System.Serializable]
    public class Leaderboard
    {
        public int rank = 1;
        public float accumulativeScore;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        musicVolume = PlayerPrefs.GetFloat("musicVolume", musicVolume);
        soundVolume = PlayerPrefs.GetFloat("soundVolume", soundVolume);
        mouseSensitivity = PlayerPrefs.GetFloat("mouseSensitivity", mouseSensitivity);
        invertMouse = PlayerPrefs.GetInt("invertMouse", invertMouse ? 1 : 0) == 1;
        safemode = PlayerPrefs.GetInt("safemode", safemode ? 1 : 0) == 1;
        showHand = PlayerPrefs.GetInt("showHand", showHand ? 1 : 0) == 1;

        // The folders are kept as one string, one folder a line. The game's own Songs folder is
        // the default, made when it is missing; any other folder that no longer exists is left out.
        Directory.CreateDirectory(Application.dataPath + "/Songs/");
        string dirs = PlayerPrefs.GetString("directories", Application.dataPath + "/Songs/");
        directories = new List<string>();
        foreach (string d in dirs.Split('\n'))
        {
            if (d != string.Empty && Directory.Exists(d))
            {
                directories.Add(d);
            }
        }

        UpdateStats();
    }

    /// <summary>
    /// Saves the settings and the song folders to PlayerPrefs.
    /// </summary>
    public void UpdatePrefValues()
    {
        PlayerPrefs.SetFloat("musicVolume", musicVolume);
        PlayerPrefs.SetFloat("soundVolume", soundVolume);
        PlayerPrefs.SetFloat("mouseSensitivity", mouseSensitivity);
        PlayerPrefs.SetInt("invertMouse", invertMouse ? 1 : 0);
        PlayerPrefs.SetInt("safemode", safemode ? 1 : 0);
        PlayerPrefs.SetInt("showHand", showHand ? 1 : 0);
        PlayerPrefs.SetString("directories", string.Join("\n", directories));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Decodes the chosen song into song, then loads the chosen map or boss.
    /// </summary>
    public void HitPlay()
    {
        song = LoadSong(path);
        SceneManager.LoadScene(loadMapLevel);
    }

    static AudioClip LoadSong(string file)
    {
        List<float> samples = new List<float>();
        float[] buffer = new float[16384];
        int read;
        int channels;
        int rate;
        string ext = Path.GetExtension(file).ToLowerInvariant();
        if (ext == ".mp3")
        {
            using (NLayer.MpegFile mp3 = new NLayer.MpegFile(file))
            {
                channels = mp3.Channels;
                rate = mp3.SampleRate;
                while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                {
                    samples.AddRange(new System.ArraySegment<float>(buffer, 0, read));
                }
            }
        }
        else if (ext == ".ogg")
        {
            using (NVorbis.VorbisReader ogg = new NVorbis.VorbisReader(file))
            {
                channels = ogg.Channels;
                rate = ogg.SampleRate;
                while ((read = ogg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                {
                    samples.AddRange(new System.ArraySegment<float>(buffer, 0, read));
                }
            }
        }
        else
        {
            using (NAudio.Wave.WaveFileReader wav = new NAudio.Wave.WaveFileReader(file))
            {
                NAudio.Wave.ISampleProvider provider = NAudio.Wave.WaveExtensionMethods.ToSampleProvider(wav);
                channels = provider.WaveFormat.Channels;
                rate = provider.WaveFormat.SampleRate;
                while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
                {
                    samples.AddRange(new System.ArraySegment<float>(buffer, 0, read));
                }
            }
        }

        AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(file), samples.Count / channels, channels, rate, false);
        clip.SetData(samples.ToArray(), 0);
        return clip;
    }

    /// <summary>
    /// Reads the accumulated score from the Steam stats. Rank 1 is the start, and every
    /// scorePerRank of accumulated score gives one rank more.
    /// </summary>
    public void UpdateStats()
    {
        float score = 0f;
        SteamUserStats.GetStat("ACCSCORE", out score);
        leaderboard.accumulativeScore = score;
        leaderboard.rank = 1 + Mathf.FloorToInt(score / scorePerRank);
    }

    /// <summary>
    /// Cuts a number string at its decimal point: "1,234.50" gives "1,234".
    /// </summary>
    public static string noDecimal(string number)
    {
        int point = number.IndexOf('.');
        return point < 0 ? number : number.Substring(0, point);
    }
}
