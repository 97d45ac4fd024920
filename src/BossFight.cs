/*
 * Runs one music-driven boss fight scene. Start loads the chosen song and difficulty multiplier
 * from InfoController, finds the player, shooter and enemy generator, and registers with
 * AudioProcessor. The processor's beat callback makes the boss attack, the shooter fire and
 * enemies spawn, and its spectrum callback animates two mirrored rows of bars. Update handles
 * pausing, restarts, and a check that the song produces beats. Once Boss sets won or failed,
 * Update shows the end screen, updates Steam stats and changes scene. instance is set in Awake so
 * other scripts can reach the fight from their own Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Steamworks;

public class BossFight : MonoBehaviour, AudioProcessor.AudioCallbacks
{
    #region Variables

        public static BossFight instance;
        public GameObject spectrumObj;
        public Transform holder;
        private List<Transform> spectrumTransR = new List<Transform>();
        private List<Transform> spectrumTransL = new List<Transform>();
        public Vector3 localStartPos = Vector3.zero;

        public Boss currentBoss;
        public PlayerMovement player;
        public Shooter playerShooter;

        public GameObject blur;
        public GameObject gameplay;
        public BossFinalUI bossFinalUI;
        public RankUI rankUI;
        public GameObject pausedUI;
        public string statName;
        public bool won;
        public bool failed;
        /// <summary>
        /// Seconds the result screen stays up after a win or loss before moving on.
        /// </summary>
        private float waitTime = 5f;
        private bool waitingToLoad;

        private EnemyGenerator enemyGenerator;

        /// <summary>
        /// Base score before the difficulty multiplier and speed bonus are applied.
        /// </summary>
        public double startScore = 100000000;
        private AudioProcessor processor;
        private AudioSource source;
        private float multiplier = 1;
        private bool generated = false;
        private bool finished = false;
        private float timeElapsed;
        public bool paused = false;
        private bool isPaused;
        /// <summary>
        /// Build index loaded when the song produces too few beats in a check window.
        /// </summary>
        public int badSongLevelIndex = 12;
        /// <summary>
        /// Length in seconds of each window in which at least five beats must be detected.
        /// </summary>
        private float checkTime = 10f;
    #endregion

    #region Main Functions
        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            paused = false;
            isPaused = false;

            //Stop Song
            source = GetComponent<AudioSource>();  
            // Asks Steam for the current user's stats ahead of the reads and writes made when the
            // fight is won.
            SteamUserStats.RequestCurrentStats();

            source.Stop();

            if(InfoController.instance)
            {
                source.clip = InfoController.instance.song;
                // Maps the volume setting onto the mixer's dB parameter: 1 gives 0 dB and 0.5
                // gives -30 dB.
                source.outputAudioMixerGroup.audioMixer.SetFloat("musicVol", 60f * (InfoController.instance.musicVolume - 1));

                //Difficulty and Score
                switch(InfoController.instance.difficulty)
                {
                    // Difficulty 0 to 3 doubles the score multiplier at each step, from 0.5 up to
                    // 4. Any other value keeps the default of 1.
                    case 0:
                        multiplier = 0.5f;
                        break;
                    case 1:
                        multiplier = 1f;
                        break;
                    case 2:
                        multiplier = 2f;
                        break;
                    case 3:
                        multiplier = 4f;
                        break;
                }
            }

            //Start Generation
            if(FindObjectOfType<Shooter>())
            {
                // Each lookup is optional. A missing Shooter or EnemyGenerator is skipped in the
                // beat callback, which null-checks both.
                playerShooter = FindObjectOfType<Shooter>();
            }
            
            if(FindObjectOfType<PlayerMovement>())
            {
                player = FindObjectOfType<PlayerMovement>();
            }

            if(FindObjectOfType<EnemyGenerator>())
            {
                enemyGenerator = FindObjectOfType<EnemyGenerator>();
            }

            //process audio
            source.Play();
            processor = GetComponent<AudioProcessor>();
            processor.addAudioCallback(this);
            processor.StartProcessor();

            blur.SetActive(false);
            gameplay.SetActive(true);
            bossFinalUI.gameObject.SetActive(false);
            rankUI.gameObject.SetActive(false);
            timeElapsed = 0;
        }

        // Update is called once per frame
        void Update()
        {
            // The restart binding reloads the current scene at any time. It restores timeScale
            // first, because a paused scale would otherwise carry into the reloaded scene.
            if(Input.GetKeyDown(KeyController.instance.restartSong) || Input.GetButtonDown("ControllerRestartSong"))
            {
                // Reparents the controller cursor under KeyController before the scene is
                // reloaded. Every scene load in this class does the same.
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                Time.timeScale = 1;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }

            if(!won && !failed)
            {
                // Exit toggles pause, while Back below can only unpause.
                if(Input.GetButtonDown("Exit"))
                {
                    if(!paused)
                    {
                        Pause();
                    } else 
                    {
                        Unpause();
                    }
                }

                if(Input.GetButtonDown("Back"))
                {
                    if(paused)
                    {
                        Unpause();
                    }
                }
                // Stops growing while paused, because Time.deltaTime is zero at timeScale 0. It
                // feeds the speed bonus on a win.
                timeElapsed += Time.deltaTime;

                // Every 10 s of unpaused play, a window with fewer than five beats sends the
                // player to badSongLevelIndex. Otherwise the count resets for the next window.
                if(checkTime > 0)
                {
                    checkTime -= Time.deltaTime;
                } else if(beatCounter < 5)
                {
                    KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                    InfoController.instance.goToPlay = true;
                    SceneManager.LoadScene(badSongLevelIndex);
                } else 
                {
                    beatCounter = 0;
                    checkTime = 10f;
                }
            } else 
            {
                // After the fight ends, Back or Exit leaves for scene 1 at once, skipping the
                // wait.
                if(Input.GetButtonDown("Back") || Input.GetButtonDown("Exit"))
                {
                    KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                    SceneManager.LoadScene(1);
                }

                // The first end-state frame sets up the result screen once. waitingToLoad then
                // routes every later frame to the countdown branch.
                if(!waitingToLoad)
                {
                    blur.SetActive(true);
                    gameplay.SetActive(false);
                    bossFinalUI.gameObject.SetActive(true);
                    bossFinalUI.SetUI(failed);
                    // A win writes difficulty + 1 to this level's Steam stat, then updates the
                    // score stats.
                    if(won)
                    {
                        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
                        SteamUserStats.SetStat(statName, InfoController.instance.difficulty + 1);
                        SteamUserStats.StoreStats();
                        UpdateSteamStats();
                        // The speed bonus is 210 divided by the seconds taken. Finishing in 105 s
                        // gives 2, so on difficulty 1 the score is 100000000 × 1 × 2 = 200000000.
                        // The displayed bonus is rounded to two decimals, so 1.3125 shows as 1.31.
                        float speedBonus = 210f/timeElapsed;
                        double realScore = startScore * multiplier * speedBonus;
                        bossFinalUI.UpdateScoreUI(multiplier, Mathf.RoundToInt(speedBonus * 100) / 100f, startScore, timeElapsed, realScore);
                    }
                    // Disabling the boss and the shooter stops their own Update loops.
                    currentBoss.enabled = false;
                    playerShooter.enabled = false;
                    waitingToLoad = true;
                } else 
                {
                    if(waitingToLoad)
                    {
                        if(waitTime > 0)
                        {
                            waitTime -= Time.deltaTime;
                        } else 
                        {
                            // When the wait runs out, a win shows the rank screen and a loss
                            // returns to scene 1. This branch repeats on every following frame.
                            InfoController.instance.goToPlay = true;
                            bossFinalUI.gameObject.SetActive(false);
                            if(!failed)
                            {
                                rankUI.gameObject.SetActive(true);
                            } else 
                            {
                                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                                SceneManager.LoadScene(1);
                            }
                        }  
                    }
                }
                
            }

            // R reloads the scene the same way as the restart binding, whatever the fight state.
            if(Input.GetKeyDown(KeyCode.R))
            {
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                Time.timeScale = 1;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }

            // GetKey reloads scene 1 on any frame Escape is held, in any state, with time running
            // again.
            if(Input.GetKey(KeyCode.Escape))
            {
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                Time.timeScale = 1;
                SceneManager.LoadScene(1);
            }   

            
        }
    #endregion

    #region Custom Functions
        int beatCounter = 0;
        /// <summary>
        /// AudioProcessor calls this once per detected beat, and the count feeds the beat check in
        /// Update. Calls run in order: boss attack and beat, then the player's lock-on, release and
        /// held-fire shot, then an enemy spawn.
        /// </summary>
        public void onOnbeatDetected()
        {
            beatCounter ++;
            // A won fight is over: nothing attacks any more.
            if(won)
            {
                return;
            }

            currentBoss.Attack();
            currentBoss.Beat();
            if(playerShooter != null)
            {
                playerShooter.Shoot();
                playerShooter.Release();
                // Beat-timed fire: while the shoot input is held, the shooter fires on the beat,
                // limited by its beatFirerate timer.
                playerShooter.RegularShooting(true);
            }

            if(enemyGenerator != null)
            {
                enemyGenerator.Spawn();
                PlayerProcessor.ChargeEnemies();
            }
        }

        /// <summary>
        /// On the first call this builds two rows of bars, one bar per spectrum band, mirrored
        /// across x with the right row turned 180°. Each band sits one unit further along z. Later
        /// calls only rescale the bars, so later spectrum arrays must not be longer than the first.
        /// </summary>
        public void onSpectrum(float[] spectrum)
        {
            if(holder == null)
            {
                return;
            }
            
            if(!generated)
            {
                for(int i = 0; i < spectrum.Length; i ++)
                {
                    GameObject newObj = Instantiate(spectrumObj, transform.position, Quaternion.identity);
                    newObj.transform.SetParent(holder);
                    newObj.transform.localPosition = new Vector3(localStartPos.x, localStartPos.y, i + localStartPos.z);
                    newObj.transform.localEulerAngles = new Vector3(0, 180, 0);
                    spectrumTransR.Add(newObj.transform);
                }

                for(int i = 0; i < spectrum.Length; i ++)
                {
                    GameObject newObj = Instantiate(spectrumObj, transform.position, Quaternion.identity);
                    newObj.transform.SetParent(holder);
                    newObj.transform.localPosition = new Vector3(-localStartPos.x, localStartPos.y, i + localStartPos.z);
                    newObj.transform.localEulerAngles = new Vector3(0, 0, 0);
                    spectrumTransL.Add(newObj.transform);
                }

                generated = true;
            }

            for(int i = 0; i < spectrum.Length; i ++)
            {
                // Bar height is the band value × 25, rounded to one decimal: 0.123 gives
                // round(30.75) / 10 = 3.1.
                float val = Mathf.Round(spectrum[i] * 250f) / 10f;
                spectrumTransR[i].localScale = new Vector3(1, val, 1);
                spectrumTransL[i].localScale = new Vector3(1, val, 1);
            }
        }

        /// <summary>
        /// Recomputes the same score as the win screen. It raises HIGHSCORE only when that score is
        /// beaten, and adds the score to ACCSCORE, storing after each.
        /// </summary>
        public void UpdateSteamStats()
        {
            //Steam Set Current Stats
            SteamUserStats.RequestCurrentStats();

            //High Score
            float score = 0;
            float speedBonus = 210f/timeElapsed;
            double bla = startScore * multiplier * speedBonus;
            SteamUserStats.GetStat("HIGHSCORE",out score);
            if(bla > score)
            {
                SteamUserStats.SetStat("HIGHSCORE", (float)bla);
            }
            SteamUserStats.StoreStats();

            //Accumulative Get
            score = 0;
            SteamUserStats.GetStat("ACCSCORE",out score);
            score += (float)bla;
            SteamUserStats.SetStat("ACCSCORE", score);
            SteamUserStats.StoreStats();
            InfoController.instance.UpdateStats();
        }

        /// <summary>
        /// Freezes game time and pauses every AudioSource in the scene. Unpause reverses each step
        /// in the opposite order.
        /// </summary>
        public void Pause()
        {
            paused = true;
            Time.timeScale = 0;
            pausedUI.SetActive(true);
            blur.SetActive(true);
            foreach (AudioSource audioS in FindObjectsOfType<AudioSource>())
            {
                audioS.Pause();
            }
        }

        public void Unpause()
        {
            foreach (AudioSource audioS in FindObjectsOfType<AudioSource>())
            {
                audioS.UnPause();
            }
            pausedUI.SetActive(false);
            blur.SetActive(false);
            Time.timeScale = 1;
            paused = false;
        }

        /// <summary>
        /// Reacts only to changes in the app's pause state. Going to the background pauses the game
        /// unless it is already paused, and coming back leaves it paused for the player to resume.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if(isPaused != pauseStatus)
            {
                isPaused = pauseStatus;
                if(isPaused)
                {
                    if(!paused)
                    {
                        Pause();
                    }
                }
            }
        }

        /// <summary>
        /// Ends the fight as a loss with time running again, so Update's end branch shows the
        /// result screen and counts down normally.
        /// </summary>
        public void End()
        {
            Unpause();
            failed = true;
        }
    #endregion
}
