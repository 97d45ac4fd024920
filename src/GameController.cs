/*
 * Runs the in-level scoring and pause layer. Each frame it reads exit, back and restart input
 * first. Then, unless the game is paused or in practice, it derives the multiplier from
 * onLineTime, grows the score while LevelGenerator reports the player on the line, and redraws the
 * multiplier bar. Pause and Unpause together freeze or resume time, every AudioSource, and the
 * paused and blur overlays. FinishGame resumes first, then marks the level failed and finishes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    public static GameController instance;
    public int multiplier = 1;
    public float onLineTime = 0f;
    public float offLineTime = 0f;
    public double scored = 0;
    public RectTransform percentBar;
    public Text scoreUI;
    public Text currentMultiplierUI;
    public Text wantedMultiplierUI;
    public Transform multiplierUI;
    public GameObject pausedUI;
    public bool paused;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // onLineTime and offLineTime are only reset in this class; the multiplier and score read
        // onLineTime every frame.
        onLineTime = 0;
        offLineTime = 0;
        multiplier = 1;
        scored = 0.0;

        pausedUI.SetActive(false);
        paused = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Exit"))
        {
            // Before the level is finished, Exit toggles pause. Afterwards it leaves to scene 1,
            // first moving the controller cursor back under KeyController's transform, as the Back
            // and restart branches also do.
            if (!LevelGenerator.instance.finished)
            {
                if(!paused)
                {
                    Pause();
                }

                else
                {
                    Unpause();
                }
            }

            else
            {
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                SceneManager.LoadScene(1);
            }
        }

        if(Input.GetButtonDown("Back"))
        {
            if(LevelGenerator.instance.finished)
            {
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                SceneManager.LoadScene(1);
            }
        }

        if(Input.GetKeyDown(KeyController.instance.restartSong) || Input.GetButtonDown("ControllerRestartSong"))
        {
            KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
            // A restart can be pressed while paused, and timeScale carries over into the reloaded
            // scene, so it is set back to 1 here.
            Time.timeScale = 1f;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        // Scene and restart input is read above this point so it still works while paused (Update
        // keeps running at timeScale 0); a restart sets time running again.
        if (paused)
        {
            return;
        }

        if (InfoController.instance.isInPractice)
        {
            multiplierUI.gameObject.SetActive(false);
            return;
        }

        if (LevelGenerator.instance.classicDodge)
        {
            multiplier = 4;
        }

        else
        {
            // The multiplier rises one step per 10 seconds on the line, clamped to 1..16: 0 to
            // 19.9 s gives x1, 25 s gives x2, and 160 s or more gives x16.
            multiplier = Mathf.Clamp((int)(onLineTime / 10), 1, 16);
        }

        if (LevelGenerator.instance.onLine)
        {
            // The score is added every frame and not scaled by frame time: with onLineTime 12,
            // moveSpeed 10 and x1, each frame adds 120.
            scored += Mathf.RoundToInt((onLineTime * LevelGenerator.instance.moveSpeed) * multiplier);
        }

        string sco = scored.ToString("N2");
        // N2 adds group separators and two decimals; removing ".00" leaves whole numbers bare, so
        // 12345 shows as 12,345 under a culture with a dot decimal.
        scoreUI.text = sco.Replace(".00", string.Empty);

        if (!LevelGenerator.instance.classicDodge)
        {
            if(multiplier < 16)
            {
                currentMultiplierUI.text = "x" + multiplier;
                wantedMultiplierUI.text = "x" + (multiplier+1);
                float scale = 1f;

                // The bar shows progress to the next step. x1 spans 0 to 20 s, so 15 s fills 0.75;
                // higher steps span 10 s, so at x3 and 34 s it fills (34-30)/10 = 0.4.
                if(multiplier == 1)
                {
                    scale = onLineTime / 20;
                }

                else
                {
                    scale = (onLineTime - (multiplier * 10)) / 10;
                }

                percentBar.localScale = new Vector3(scale, 1f, 1f);
            }

            else
            {
                currentMultiplierUI.text = "x" + 16;
                wantedMultiplierUI.text = "x" + 16;
                percentBar.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        else
        {
            multiplierUI.gameObject.SetActive(false);
        }
    }

    public void Pause()
    {
        paused = true;
        Time.timeScale = 0f;
        pausedUI.SetActive(true);
        LevelGenerator.instance.blur.SetActive(true);
        // Every AudioSource in the scene is paused, not only the music; Unpause resumes all of
        // them.
        AudioSource[] sounds = FindObjectsOfType<AudioSource>();
        for (int i = 0; i < sounds.Length; i++)
        {
            sounds[i].Pause();
        }
    }

    public void FinishGame()
    {
        Unpause();
        LevelGenerator.instance.failed = true;
        LevelGenerator.instance.Finish();
    }

    public void Unpause()
    {
        AudioSource[] sounds = FindObjectsOfType<AudioSource>();
        for (int i = 0; i < sounds.Length; i++)
        {
            sounds[i].UnPause();
        }
        LevelGenerator.instance.blur.SetActive(false);
        pausedUI.SetActive(false);
        Time.timeScale = 1f;
        paused = false;
    }
}
