/*
 * Runs one song as a game level. Start reads the song and settings from InfoController and starts
 * a hidden copy of the song at once, feeding an AudioProcessor that calls back on each beat; the
 * player's copy starts only after the countdown. Each frame Update moves a spawn point and a path
 * anchor forward at moveSpeed, builds a steering line from the high and mid band readers
 * (UpdatePath), keeps the player near that anchor (PlayerCheck), and spawns obstacles on beats or
 * on rising bass (GenerateObstacle). Dodge mode draws no line; it picks each obstacle one spawn
 * ahead and adjusts the spacing to it. Lives fall through HurtPlayer, and Finish writes Steam
 * stats and shows the score screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NAudio.Dsp;
using Steamworks;
using UnityEngine.SceneManagement;

public class LevelGenerator : MonoBehaviour, AudioProcessor.AudioCallbacks {
    /// <summary>
    /// Set in Awake so other scripts can reach the current generator; a later instance overwrites
    /// it.
    /// </summary>
    public static LevelGenerator instance;
    public Image onLineVisualizer;
    public Transform playerPos;
    public Transform spawnPos;

    public AudioSource playersSource;

    /// <summary>
    /// Band readers: high and mid steer the line and set obstacle spacing, and bass gates the
    /// bass-triggered spawns and the odds of showing targets. Their values are clamped to 0..1
    /// wherever they are combined.
    /// </summary>
    public VisModifierValueReader highReader;
    public VisModifierValueReader midReader;
    public VisModifierValueReader bassReader;

    public int lives = 5;
    public float startTime = 3f;
    public float moveSpeed = 12f;

    /// <summary>
    /// World-unit spacing between obstacles; getWaitTime turns it into seconds by dividing by
    /// moveSpeed.
    /// </summary>
    public float minDistanceBetween = 5f;
    public float maxDistanceBetween = 8f;

    public LineRenderer line;

    public Transform player;

    private ObstaclesHolder obstacles;

    public bool started;
    public bool onLine;
    public bool spawnEnemies;
    public bool classicDodge;

    /// <summary>
    /// Not the game pause: while true, UpdatePath holds the line's x still. It is set after each
    /// obstacle spawn and cleared once pausedTime runs out.
    /// </summary>
    public bool paused = true;

    private AudioProcessor processor;
    /// <summary>
    /// Path points, oldest first, one added per frame; CheckPath drops points behind playerPos, and
    /// index 0 gives playerPos its x and y.
    /// </summary>
    private List<Vector3> linePositions;
    /// <summary>
    /// Newest path point, used as the lerp start for the next one and by GetPosNumber.
    /// </summary>
    private Vector3 linePointHolder;

    public FinalScoreUI scoreUI;
    public RankUI rankUI;
    public Transform gameplayUI;
    public GameObject blur;

    private bool lastWasWalljump;
    private bool lastWasSlide;

    /// <summary>
    /// Quarter of the clip length; until it runs out, ratio stays at 1 and the line uses raw band
    /// values.
    /// </summary>
    private float normalizeTime;
    private bool change;
    public int lastObPos;
    private int slideCount;
    private int wallRunCount;

    /// <summary>
    /// Band of x around the centre, set in SetRanges, that separates left, middle and right for
    /// GetPosNumber.
    /// </summary>
    private Range mid;

    /// <summary>
    /// oldValue and jumpValue give the bass change per physics step; bounceTimer spaces
    /// bass-triggered spawn attempts at least 0.125 s apart.
    /// </summary>
    private float oldValue;
    private float jumpValue;
    private float bounceTimer;

    public Text startingInfo;
    public float heartDis = 48f;
    private Vector2 heartPos = new Vector2(28f,-28f);
    public Text startingCountdown;

    /// <summary>
    /// bTimer counts down beatTime intervals, and beatCount counts how many passed since the last
    /// obstacle; that count sets the odds of showing its target.
    /// </summary>
    private float bTimer;
    private int beatCount;

    private bool isPaused;

    /// <summary>
    /// Newest path point when the last wall-jump obstacle spawned, or zero after any other kind, so
    /// back-to-back wall jumps can be detected.
    /// </summary>
    private Vector3 lastPos;
    /// <summary>
    /// Seconds the line has spent at a strong value on its current side; UpdatePath flips sides
    /// once this passes moveSpeed / 3.
    /// </summary>
    private float sideTimer;

    public GameObject practiceUI;
    public Transform canvas;
    public GameObject heart;
    public Sprite life;
    public Sprite hurt;

    /// <summary>
    /// Seconds spent sliding or wall running, turned into distance by multiplying by moveSpeed for
    /// the score and stats.
    /// </summary>
    private float slidTime;
    private float wallrunTime;
    
    private PlayerMovement playerMove;

    private int killCount;
    private int obCount;
    /// <summary>
    /// Set by Finish; Update then runs the end-of-run cleanup and the delayed switch to the rank
    /// screen.
    /// </summary>
    [HideInInspector]
    public bool finished;
    /// <summary>
    /// Set when lives reach zero; skips the song-completion stat and makes Update destroy the
    /// remaining obstacles and enemies.
    /// </summary>
    [HideInInspector]
    public bool failed;

    [HideInInspector]
    public AudioSource hiddenSource;

    /// <summary>
    /// While true, further hurts are ignored and the music stays muted; Update clears it after
    /// hurtTimer.
    /// </summary>
    private bool hurtBool;
    private List<GameObject> hearts;

    /// <summary>
    /// Beat callbacks in the current checkTime window; fewer than 5 in a 10 s window loads the
    /// badSongLevelIndex scene.
    /// </summary>
    private int beatCounter;
    public int badSongLevelIndex = 12;
    private float checkTime = 10f;
    private float vol;

    /// <summary>
    /// Running sum and count of the clamped high/mid average; ratio is their mean and scales line
    /// values in UpdatePath.
    /// </summary>
    private float average = 1f;
    private float count = 1f;
    private float ratio = 1f;
    /// <summary>
    /// Seconds before the next obstacle may spawn, counted down in Update.
    /// </summary>
    private float waitTime = 2f;

    private float pausedTime = 2f;
    /// <summary>
    /// Line height, set to an obstacle's lineHeight on spawn and eased back to 1 in UpdatePath.
    /// </summary>
    private float height = 1f;

    /// <summary>
    /// Side the line leans to, +1 or -1; flipped in UpdatePath.
    /// </summary>
    private int dir = 1;

    /// <summary>
    /// When true, the next Update tries to spawn an obstacle; it is set again once the bass rises
    /// sharply.
    /// </summary>
    private bool canChange = true;

    private float beatTime = 0.25f;
    /// <summary>
    /// Grace time at the start of play during which falling behind the anchor does not cost a life.
    /// </summary>
    private float playTime = 0.25f;
    private float multiplier = 1f;
    /// <summary>
    /// Seconds after finishing before the hearts are removed and the score UI gives way to the rank
    /// UI.
    /// </summary>
    private float finishTime = 5f;

    private float hurtTimer = 0.5f;

    /// <summary>
    /// Obstacle prefab chosen ahead in dodge mode; GenerateObstacleClassicly spawns it and ajust
    /// compares it with the last one.
    /// </summary>
    private GameObject nextObstacle;

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Resets end-of-run state, loads the song and settings, configures difficulty, the player and
    /// the audio processor, and builds the heart icons. Update relies on the player, playerMove,
    /// linePositions and hearts set here.
    /// </summary>
    private void Start() {
        failed = false;
        finished = false;
        blur.SetActive(false);
        scoreUI.gameObject.SetActive(false);
        rankUI.gameObject.SetActive(false);
        practiceUI.SetActive(false);
        hiddenSource = GetComponent<AudioSource>();
        hiddenSource.clip = InfoController.instance.song;
        playersSource.clip = InfoController.instance.song;
        // Maps musicVolume to decibels: 1 gives 0 dB, 0.5 gives -30 dB and 0 gives -60 dB. The
        // value is kept so Update can restore it after a hurt mutes the music.
        vol = 60f * (InfoController.instance.musicVolume - 1f);
        playersSource.outputAudioMixerGroup.audioMixer.SetFloat("musicVol", vol);
        spawnEnemies = InfoController.instance.currentGamemode == InfoController.GameMode.fight;
        classicDodge = InfoController.instance.currentGamemode == InfoController.GameMode.dodge;
        // Takes the leaderboard rank and total score as they were before this run.
        InfoController.instance.rankHolder = InfoController.instance.leaderboard.rank;
        InfoController.instance.scoreHolder = InfoController.instance.leaderboard.accumulativeScore;
        InfoController.instance.isInPractice = false;

        float spawnTime = 1f;
        int maxEnemies = 16;
        EnemyGenerator eG = FindObjectOfType<EnemyGenerator>();
        Range enemWaitTime = new Range(0f, 0f);
        Range spawnRange = new Range(0f, 0f);

        // The custom multiplier, speed and distances apply at every difficulty; only the default
        // case below also takes customLives.
        multiplier = InfoController.instance.customMultiplier;
        moveSpeed = InfoController.instance.customSpeed;
        minDistanceBetween = InfoController.instance.customMinDistance;
        maxDistanceBetween = InfoController.instance.customMaxDistance;

        // Difficulties 0 to 3 use presets. Any other value keeps the enemy wait and spawn ranges
        // at zero, spawnTime 1 and 16 max enemies, and takes customLives.
        switch(InfoController.instance.difficulty) {
            case 0:
                maxEnemies = 12;
                spawnTime = 0.625f;
                enemWaitTime.min = 30f;
                enemWaitTime.max = 50f;
                spawnRange.min = 5f;
                spawnRange.max = 8f;
                lives = 5;
            break;
            case 1:
                maxEnemies = 12;
                spawnTime = 0.5f;
                enemWaitTime.min = 25f;
                enemWaitTime.max = 45f;
                spawnRange.min = 4f;
                spawnRange.max = 8f;
                lives = 5;
            break;
            case 2:
                maxEnemies = 12;
                spawnTime = 0.375f;
                enemWaitTime.min = 20f;
                enemWaitTime.max = 40f;
                spawnRange.min = 3f;
                spawnRange.max = 6f;
                lives = 3;
            break;
            case 3:
                maxEnemies = 12;
                spawnTime = 0.325f;
                enemWaitTime.min = 20f;
                enemWaitTime.max = 30f;
                spawnRange.min = 2f;
                spawnRange.max = 5f;
                lives = 1;
            break;
            default:
                lives = InfoController.instance.customLives;
            break;
        }

        // The wait ranges go to the enemy generator in every mode; the spawn interval and enemy
        // cap are set only in fight mode.
        eG.enemyWaitTime = enemWaitTime;
        eG.spawnWait = spawnRange;
        
        if(spawnEnemies) {
            EnemyGenerator eGGen = FindObjectOfType<EnemyGenerator>();
            eGGen.waitTime = spawnTime;
            eGGen.maxEnemies = maxEnemies;
        }

        playersSource.Stop();
        average = 1f;
        count = 1f;
        player = GameObject.FindGameObjectWithTag("Player").transform;
        
        playerMove = player.GetComponent<PlayerMovement>();
        playerMove.speed = moveSpeed;
        
        obstacles = GetComponent<ObstaclesHolder>();
        waitTime = getWaitTime();
        SetRanges();
        // Uses the Shooter's beatFirerate when a Shooter exists, else 0.25 s.
        beatTime = FindObjectOfType<Shooter>() ? FindObjectOfType<Shooter>().beatFirerate : 0.25f;

        bTimer = beatTime;

        // spawnPos starts startTime * moveSpeed along z, 36 with the defaults 3 and 12; Update
        // then moves it and playerPos forward at the same speed.
        spawnPos.position = new Vector3(0f, 0f, startTime * moveSpeed);
        if(!classicDodge) {
            line.transform.position = spawnPos.position;
            linePointHolder = spawnPos.position;
            linePositions = new List<Vector3>();
        } else {
            // GenerateObstacleClassicly spawns nextObstacle without choosing one, so the first
            // pick has to be made here.
            PickNextObstacle();
            line.gameObject.SetActive(false);
        }

        // The hidden copy starts now and the player's copy only after the countdown, so the hidden
        // one runs about startTime seconds ahead.
        if(!hiddenSource.isPlaying) {
            hiddenSource.Play();
        }
        processor = GetComponent<AudioProcessor>();
        // Registers this object so the processor calls onOnbeatDetected and onSpectrum.
        processor.addAudioCallback(this);
        processor.StartProcessor();

        normalizeTime = hiddenSource.clip.length * 0.25f;

        hearts = new List<GameObject>();

        // One heart per life, stacked downward from the top-left: heart i sits at y = -28 - i *
        // heartDis, so with 48 the third heart is at -124.
        for(int i = 0; i < lives; i++) {
            GameObject h = (GameObject)Instantiate(heart, canvas);
            h.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
            h.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
            h.GetComponent<RectTransform>().anchoredPosition = heartPos + new Vector2(0f, -i * heartDis);
            h.transform.localScale = new Vector3(1f, 1f, 1f);
            h.GetComponent<Image>().sprite = life;
            
            hearts.Add(h);
        }

        startingInfo.gameObject.SetActive(true);
        startingCountdown.gameObject.SetActive(true);

        // The flag is set on InfoController; its use is outside this class.
        InfoController.instance.goToPlay = true;
    }

    /// <summary>
    /// Runs the countdown, then per frame checks the player, triggers bass spawns, moves the spawn
    /// point and anchor, updates the line and timers, handles the end of the run and checks the
    /// beat rate.
    /// </summary>
    private void Update() {
        if(!classicDodge) {
            // Alpha targets outside 0..1 keep the slow lerp moving until alpha passes the visible
            // ends; PlayerCheck reads this alpha to decay on-line time.
            float newAlpha = onLine ? 1.5f : -0.325f;
            onLineVisualizer.color = new Color(
                onLineVisualizer.color.r,
                onLineVisualizer.color.g,
                onLineVisualizer.color.b,
                Mathf.Lerp(onLineVisualizer.color.a, newAlpha, Time.deltaTime * 0.5f));
        } else {
            onLineVisualizer.color = new Color(1f, 1f, 1f, 0f);
        }

        if(!started) {
            string _info = string.Empty;
            switch(InfoController.instance.currentGamemode) {
                case InfoController.GameMode.follow:
                    _info = "FOLLOW THE LINE : DODGE OBSTACLES";
                break;
                case InfoController.GameMode.dodge:
                    _info = "DODGE ONCOMING OBSTACLES";
                break;
                case InfoController.GameMode.fight:
                    _info = "FOLLOW THE LINE : KILL ALL ENEMIES";
                break;
            }
            startingInfo.text = _info;
            // Shows the rounded seconds, so 2.4 reads "2", and "GO!" once fewer than 0.5 s remain.
            startingCountdown.text = Mathf.RoundToInt(startTime) > 0 ? Mathf.RoundToInt(startTime).ToString() : "GO!";
            onLine = false;

            // When the countdown ends, the player's copy starts playing and started turns on.
            if(startTime > 0f) {
                startTime -= Time.deltaTime;
            } else {
                playersSource.Play();
                started = true;
            }
        } else {
            
            startingInfo.gameObject.SetActive(false);
            startingCountdown.gameObject.SetActive(false);

            if(playTime > 0f) {
                playTime -= Time.deltaTime;
            }
            PlayerCheck();

            // One spawn attempt, then a 0.125 s debounce; after that a new attempt waits until the
            // bass rises by at least a quarter of its max controller value in one physics step.
            // GenerateObstacle still honours waitTime.
            if(canChange) {
                GenerateObstacle();
                bounceTimer = 0.125f;
                canChange = false;
            }
            if(bounceTimer > 0f) {
                bounceTimer -= Time.deltaTime;
            } else {
                if(jumpValue >= bassReader.maxControllerValue * 0.25f) {
                    canChange = true;
                }
            }
            
        }

        // The spawn point and the anchor move at the same speed, so their gap stays fixed.
        spawnPos.position += new Vector3(0f, 0f, Time.deltaTime * moveSpeed);
        playerPos.position += (Vector3.forward * Time.deltaTime * moveSpeed);

        if(playerMove.sliding) {
            slidTime += Time.deltaTime;
        }

        if(playerMove.onWall) {
            wallrunTime += Time.deltaTime;
        }

        if(waitTime > 0f) {
            waitTime -= Time.deltaTime;
        }
        
        // Once pausedTime runs out, UpdatePath steers the line again.
        if(pausedTime > 0f) {
            pausedTime -= Time.deltaTime;
        } else {
            paused = false;
        }

        if(bTimer > 0f) {
            bTimer -= Time.deltaTime;
        }

        if(!classicDodge) {
            UpdatePath();
        }

        // Restores the music volume saved in Start once the half-second hurt mute is over.
        if(hurtBool) {
            if(hurtTimer > 0f) {
                hurtTimer -= Time.deltaTime;
            } else {
                playersSource.outputAudioMixerGroup.audioMixer.SetFloat("musicVol", vol);
                hurtBool = false;
            }
        }

        // Running mean of the high/mid level; after normalizeTime it becomes ratio. With a mean of
        // 0.25, UpdatePath divides values by sqrt(0.25) = 0.5, doubling them.
        average += Mathf.Clamp((highReader.value + midReader.value) / 2f, 0f, 1f);
        count++;

        if(normalizeTime > 0f) {
            normalizeTime -= Time.deltaTime;
        } else {
            ratio = Mathf.Clamp(average / count, 0f, 1f);
        }

        // The run ends when both copies have stopped, unless the app or game is paused; finished
        // stops this from calling Finish again.
        if(!playersSource.isPlaying && !hiddenSource.isPlaying && !isPaused && !finished && !GameController.instance.paused) {
            Finish();
        }

        // Runs every frame after finishing: stops audio and line play, removes obstacles and
        // enemies after a failure, then swaps to the rank screen after finishTime.
        if(finished) {
            hiddenSource.Stop();
            playersSource.Stop();
            line.gameObject.SetActive(false);
            onLine = false;
            started = false;

            startTime = 1f;
            spawnEnemies = false;

            if(failed) {
                Obstacle[] obs = FindObjectsOfType<Obstacle>();
                foreach(Obstacle o in obs) {
                    Destroy(o.gameObject);
                }
                Enemy[] ens = FindObjectsOfType<Enemy>();
                foreach(Enemy e in ens) {
                    Destroy(e.gameObject);
                }
            }

            if(finishTime > 0f) {
                finishTime -= Time.deltaTime;
            } else {
                // hearts may be null after the switch to practice mode.
                if(hearts != null) {
                    for(int i = 0 ; i < hearts.Count; i++) {
                        Destroy(hearts[i]);
                    }
                }
                scoreUI.gameObject.SetActive(false);
                rankUI.gameObject.SetActive(true);
            }
        }

        // Every 10 s during play, fewer than 5 beats in that window loads the badSongLevelIndex
        // scene; otherwise the count and timer reset.
        if(!finished && !GameController.instance.paused) {
            if(checkTime > 0f) {
                checkTime -= Time.deltaTime;
            } else {
                if(beatCounter < 5) {
                    KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                    InfoController.instance.goToPlay = true;
                    SceneManager.LoadScene(badSongLevelIndex);
                } else {
                    beatCounter = 0;
                    checkTime = 10f;
                }
            }
        }
    }

    /// <summary>
    /// Records stats, stops play and shows the score screen. The score is scored * multiplier *
    /// scorePercentDone: 1000 * 1.5 * 0.8 gives 1200, and distance is clip length * moveSpeed *
    /// that percent.
    /// </summary>
    public void Finish() {
        UpdateStats();
        onLine = false;
        started = false;
        startTime = 1f;
        finished = true;
        spawnEnemies = false;
        blur.SetActive(true);
        gameplayUI.gameObject.SetActive(false);
        scoreUI.gameObject.SetActive(true);
        float per = playersSource.GetComponent<PlayerProcessor>().scorePercentDone;
        scoreUI.UpdateScoreUI(
            multiplier, 
            per, 
            (float)GameController.instance.scored * multiplier * per, 
            GameController.instance.scored, 
            Mathf.RoundToInt(hiddenSource.clip.length * moveSpeed * per),
            Mathf.RoundToInt(slidTime * moveSpeed),
            Mathf.RoundToInt(wallrunTime * moveSpeed),
            killCount,
            obCount,
            failed);
    }

    /// <summary>
    /// Updates Steam user stats: HIGHSCORE keeps the larger value and the others add this run,
    /// using percentDone, and each change is stored at once. A cleared run at difficulty 0 to 3
    /// also adds one to that difficulty's song count.
    /// </summary>
    public void UpdateStats() {
        float score = 0f;
        float percentDone = playersSource.GetComponent<PlayerProcessor>().percentDone;

        SteamUserStats.GetStat("HIGHSCORE", out score);
        if((float)GameController.instance.scored * multiplier * percentDone > score) {
            SteamUserStats.SetStat("HIGHSCORE", (float)GameController.instance.scored * multiplier * percentDone);
        }
        SteamUserStats.StoreStats();

        score = 0f;
        SteamUserStats.GetStat("ACCSCORE", out score);
        score += (float)GameController.instance.scored * multiplier * percentDone;
        SteamUserStats.SetStat("ACCSCORE", score);
        SteamUserStats.StoreStats();

        float traveledDist = 0f;
        SteamUserStats.GetStat("DISTVL", out traveledDist);
        traveledDist += hiddenSource.clip.length * percentDone * moveSpeed;
        SteamUserStats.SetStat("DISTVL", traveledDist);
        SteamUserStats.StoreStats();

        float slideTravel = 0f;
        SteamUserStats.GetStat("DISTVL_SLD", out slideTravel);
        slideTravel += slidTime * moveSpeed;
        SteamUserStats.SetStat("DISTVL_SLD", slideTravel);
        SteamUserStats.StoreStats();

        float wallrunTravel = 0f;
        SteamUserStats.GetStat("DISTVL_WRN", out wallrunTravel);
        wallrunTravel += wallrunTime * moveSpeed;
        SteamUserStats.SetStat("DISTVL_WRN", wallrunTravel);
        SteamUserStats.StoreStats();

        int kills = 0;
        SteamUserStats.GetStat("KILLS", out kills);
        kills += killCount;
        SteamUserStats.SetStat("KILLS", kills);
        SteamUserStats.StoreStats();

        int obstaclesDodged = 0;
        SteamUserStats.GetStat("OBSTCLS", out obstaclesDodged);
        obstaclesDodged += obCount;
        SteamUserStats.SetStat("OBSTCLS", obstaclesDodged);
        SteamUserStats.StoreStats();

        if(!failed) {
            string spStr = string.Empty;
            switch(InfoController.instance.difficulty) {
                case 0:
                    spStr = "E_SONGS";
                break;
                case 1:
                    spStr = "N_SONGS";
                break;
                case 2:
                    spStr = "H_SONGS";
                break;
                case 3:
                    spStr = "I_SONGS";
                break;
            }

            if(spStr != string.Empty) {
                int val = 0;
                SteamUserStats.GetStat(spStr, out val);
                val++;
                SteamUserStats.SetStat(spStr, val);
                SteamUserStats.StoreStats();
            }
        }

        InfoController.instance.UpdateStats();
    }

    public void AddKillCount() {
        killCount++;
    }

    public void AddObstacleCount() {
        obCount++;
    }

    /// <summary>
    /// jumpValue is the bass change since the last physics step; it is positive only while the bass
    /// is rising.
    /// </summary>
    private void FixedUpdate() {
        jumpValue = bassReader.value - oldValue;
        oldValue = bassReader.value;
    }

    /// <summary>
    /// Each beat counts toward the 10 s beat check and tries a spawn, which waitTime can still
    /// block.
    /// </summary>
    public void onOnbeatDetected() {
        beatCounter++;
        GenerateObstacle();
    }

    /// <summary>
    /// Part of the processor callback interface; the spectrum is not used.
    /// </summary>
    public void onSpectrum(float[] spectrum) {
    }

    /// <summary>
    /// Adds one path point per frame at spawnPos.z, smooths the newest points, drops points behind
    /// the anchor and moves the anchor to the oldest point left.
    /// </summary>
    public void UpdatePath() {
        Vector3 point = Vector3.up;
        if(!paused) {
            // Divides by sqrt(ratio), so quiet songs are boosted, then clamps to 0..1. Because val
            // is never negative, the dir -1 test below also means val >= 0.75.
            float val = (highReader.value + midReader.value) / 2;
            val /= Mathf.Sqrt(ratio);
            val = Mathf.Clamp(val, 0f, 1f);
            if(dir == 1) {
                if(val >= 0.75f) {
                    sideTimer += Time.deltaTime;
                    if(!change) change = true;
                } else {
                    sideTimer = 0f;
                }
            } else {
                if(val * dir <= -0.75f) {
                    sideTimer += Time.deltaTime;
                    if(!change) change = true;
                } else {
                    sideTimer = 0f;
                }
            }

            // The side flips when the level drops below 0.25 after a strong stretch, or when a
            // strong stretch outlasts moveSpeed / 3 seconds, 4 s at speed 12.
            if(Mathf.Abs(val) < .25f && change) {
                dir *= -1;
                change = false;
            } else if(sideTimer > moveSpeed / 3f) {
                dir *= -1;
            }
    
            // Target x is within -3..3; it is eased from the last point at rate deltaTime * 6, and
            // the height eases back toward 1 at rate deltaTime * 8.
            float newX = val * dir * 3f;

            float newXFinal = Mathf.Lerp(linePointHolder.x, newX, Time.deltaTime * 6f);
            height = Mathf.Lerp(height, 1f, Time.deltaTime * 8f);

            point = new Vector3(newXFinal, height, spawnPos.position.z);
        } else {
            point = new Vector3(linePointHolder.x, height, spawnPos.position.z);
        }

        // The renderer gets the list before this frame's point is added, so the drawn line trails
        // by one point.
        line.positionCount = linePositions.Count;
        for(int i = 0; i < linePositions.Count; i++) {
            line.SetPosition(i, linePositions[i]);
        }

        linePointHolder = point;
        linePositions.Add(point);

        int index = linePositions.Count - 1;

        // Replaces the newest 12 points with a Bezier through them. newList runs newest first, so
        // smoothCurve[0] is the newest point and goes back to index, with both ends unchanged.
        // This repeats every frame, so older points are smoothed again and again.
        if(linePositions.Count >= 12) {
            List<Vector3> newList = new List<Vector3>();

            for(int i = index; i > index - 12; i--) {
                newList.Add(linePositions[i]);
            }

            Vector3[] smoothCurve = MakeSmoothCurve(newList.ToArray(), 1f);

            for(int i = index; i > index - 12; i--) {
                linePositions[i] = smoothCurve[index-i];
            }

            newList = new List<Vector3>();
        }

        // Removes passed points first, so index 0 is the nearest point not behind the anchor.
        CheckPath();
        playerPos.position = new Vector3(linePositions[0].x, linePositions[0].y, playerPos.position.z);
    }

    /// <summary>
    /// Walks backward so RemoveAt does not shift points that are still to be checked.
    /// </summary>
    private void CheckPath() {
        for(int i = linePositions.Count - 1; i >= 0; i--) {
            if(linePositions[i].z < playerPos.position.z) {
                linePositions.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Counts the player as on the line within 0.625 in x and 1.5 in y of the anchor, or always in
    /// dodge mode. It updates on/off-line time and holds the player's z near the anchor.
    /// </summary>
    private void PlayerCheck() {
        onLine = false;
        if(!classicDodge) {
            if(Mathf.Abs(player.position.x - playerPos.position.x) <= 0.625f) {
                if(Mathf.Abs(player.position.y - playerPos.position.y) <= 1.5f) {
                    onLine = true;
                }
            }
        } else {
            onLine = true;
        }

        if(onLine) {
            GameController.instance.onLineTime += Time.deltaTime;
            GameController.instance.offLineTime = 0f;
        } else {
            GameController.instance.offLineTime += Time.deltaTime;
            if(onLineVisualizer.color.a <= 0f) {
                GameController.instance.onLineTime = 0f;
            } else {
                // Off the line, on-line time falls at (2 - alpha) / 2 of real time: half speed at
                // alpha 1 and 0.75 at alpha 0.5. Once the visualizer has faded out, it resets to
                // zero.
                GameController.instance.onLineTime -= Time.deltaTime * (1 + (1 - onLineVisualizer.color.a)) / 2;
            }
            GameController.instance.onLineTime = Mathf.Clamp(GameController.instance.onLineTime, 0f, Mathf.Infinity);
        }
        

        // A player behind the anchor by 1.5 or more (2 at difficulty 3) is snapped forward and,
        // after the countdown and grace time, hurt. While behind at all, the player speeds up by 1
        // per second within moveSpeed..1.25 * moveSpeed, 12..15 at the default speed.
        if(player.transform.position.z < playerPos.position.z) {
            float valCheck = InfoController.instance.difficulty == 3 ? 2f : 1.5f;

            if(Mathf.Abs(player.position.z - playerPos.position.z) >= valCheck) {
                if(classicDodge) {
                    player.position = new Vector3(player.position.x, player.position.y, playerPos.position.z);
                } else {
                    player.position = playerPos.position;
                    GameController.instance.onLineTime = 0f;
                }

                if(started && playTime <= 0f) {
                    HurtPlayer();
                }
            }
            player.GetComponent<PlayerMovement>().speed += (Time.deltaTime * 1f);
            player.GetComponent<PlayerMovement>().speed = Mathf.Clamp(player.GetComponent<PlayerMovement>().speed, moveSpeed, (moveSpeed * 1.25f));
        } else {
            // A player ahead of the anchor is pulled back to it and returned to base speed.
            if(player.position.z > playerPos.position.z) {
                player.position = new Vector3(player.position.x, player.position.y, playerPos.position.z);
            }
            player.GetComponent<PlayerMovement>().speed = moveSpeed;
        }
    }

    /// <summary>
    /// Louder high+bass means a shorter gap: with min 5, max 8 and a level of 0.5 the gap is 8 - 3
    /// * 0.5 = 6.5 units, about 0.54 s at speed 12.
    /// </summary>
    private float getWaitTime() {
        float time = 0f;
        float val = (highReader.value + bassReader.value) / 2f;
        val = Mathf.Clamp(val, 0f, 1f);
        time = maxDistanceBetween - (maxDistanceBetween - minDistanceBetween) * (val);
        time /= moveSpeed;
        return time;
    }

    /// <summary>
    /// Fight mode spawns no obstacles here, and dodge mode uses its own routine. Line modes spawn
    /// only when waitTime is up and then reshape the line around the obstacle.
    /// </summary>
    private void GenerateObstacle() {
        if(spawnEnemies) {
            return;
        }

        if(classicDodge) {
            GenerateObstacleClassicly();
            return;
        }
        
        if(bTimer <= 0f) {
            beatCount++;
            bTimer = beatTime;
        }

        // The pool holds every shared obstacle plus those for the line's current side.
        if(waitTime <= 0f) {
            int posNumber = GetPosNumber();
            List<GameObject> obs = new List<GameObject>();

            for(int i = 0; i < obstacles.allObstacles.Length; i++) {
                obs.Add(obstacles.allObstacles[i]);
            }

            switch(posNumber) {
                case-1:
                for(int i = 0; i < obstacles.leftObstacles.Length; i++) {
                    obs.Add(obstacles.leftObstacles[i]);
                }
                break;
                case 1:
                for(int i = 0; i < obstacles.rightObstacles.Length; i++) {
                    obs.Add(obstacles.rightObstacles[i]);
                }
                break;
                default:
                for(int i = 0; i < obstacles.midObstacles.Length; i++) {
                    obs.Add(obstacles.midObstacles[i]);
                }
                break;
            }


            // Picks uniformly from the pool; the line height follows the obstacle's lineHeight,
            // and its target starts hidden.
            int ran = Random.Range(0, obs.Count);
            GameObject o = (GameObject)Instantiate(obs[ran], spawnPos.position, Quaternion.identity);
            Obstacle obj = o.GetComponent<Obstacle>();
            height = obj.lineHeight;
            obj.target.SetActive(false);

            // With fewer than 3 beat intervals since the last spawn, the target stays hidden. With
            // 3 or 4 it shows with about 87.5% odds when bass is above 0.875, else about 67.5%;
            // with 5 or more it always shows.
            float ranVal = Random.Range(0f, 1f);
            if(beatCount >= 3) {
                if(beatCount < 5) {
                    if(bassReader.value > 0.875f) {
                        if(ranVal >= 0.125f)
                            obj.target.SetActive(true);
                    } else {
                        if(ranVal >= 0.325f)
                            obj.target.SetActive(true);
                    }
                } else {
                    obj.target.SetActive(true);
                }
            }
            beatCount = 0;

            // finalIndex lies round(moveSpeed) points back from the newest, so at speed 12 the
            // newest 12 points are reshaped.
            float startHeight = height;
            int finalIndex = linePositions.Count - 1 - Mathf.RoundToInt(moveSpeed);

            float startPos = linePositions[linePositions.Count - 1].x;
            // A wall jump swings the line to the wall on the side of the newest point; x = 0
            // counts as the right side.
            float finalPos = startPos >= 0 ? 3.75f : -3.75f;
            float diff = finalPos - startPos;
            float oldPos = startPos;

            List<Vector3> newCurve = new List<Vector3>();

            // From newest to older, x moves toward the wall by deltaTime * diff * 4 per point
            // until it reaches ±3.75, then eases back at moveSpeed / 3. The height moves from the
            // obstacle height toward 1 without passing it.
            if(obj.isWallJump){
                bool change = true;
                for(int i = linePositions.Count - 1; i > finalIndex; i--) {
                    startHeight += (Time.deltaTime * (1 - height) * 2f);
                    startHeight = 1f - height < 0 ? Mathf.Clamp(startHeight, 1f, Mathf.Infinity) : Mathf.Clamp(startHeight, 0f, 1f);

                    Vector3 holder = linePositions[i];

                    if(change) {
                        startPos += Time.deltaTime * diff * 4f;
                        startPos = diff < 0 ? 
                        Mathf.Clamp(startPos, -3.75f, Mathf.Infinity) : 
                        Mathf.Clamp(startPos, Mathf.NegativeInfinity, 3.75f);

                        if(startPos <= -3.75f || startPos >= 3.75f) {
                            change = false;
                        }
                    } else {
                        if(startPos != oldPos) {
                            startPos -= Time.deltaTime * diff * (moveSpeed / 3f);
                            startPos = Mathf.Clamp(startPos, -3.75f, 3.75f);
                        }
                    }

                    newCurve.Add(new Vector3(startPos, startHeight, holder.z));
                }

                // For a second wall jump within 1.25 * moveSpeed of the last one and on the same
                // side, points beyond the last one's z + 1 are pinned at x = ±3.25, and the
                // smoothing below is skipped.
                int posChangeVal = 1;
                bool posChange = false;
                if(lastWasWalljump) {
                    if(Mathf.Abs(linePositions[linePositions.Count - 1].z - lastPos.z) <= moveSpeed * 1.25f) {
                        if(linePositions[linePositions.Count - 1].x > 0f && lastPos.x > 0f) {
                            posChange = true;
                        } else if(linePositions[linePositions.Count - 1].x < 0f && lastPos.x < 0f) {
                            posChangeVal = -1;
                            posChange = true;
                        }
                    }
                }

                if(posChange) {
                    for(int i = linePositions.Count - 1; i > 0; i--) {
                        if(linePositions[i].z >= lastPos.z + 1f) {
                            linePositions[i] = new Vector3(3.25f * posChangeVal, height, linePositions[i].z);
                        } else {
                            break;
                        }
                    }
                }

                lastPos = linePositions[linePositions.Count - 1];
                lastWasWalljump = true;
                
                // When the path has more than 2 * moveSpeed + 1 points, the next moveSpeed older
                // points are added so the curve blends into the existing path.
                if(linePositions.Count > Mathf.RoundToInt(moveSpeed) * 2 + 1) {
                    for(int i = finalIndex; i > finalIndex - Mathf.RoundToInt(moveSpeed); i--) {     
                        newCurve.Add(linePositions[i]);
                    }
                }
                
                if(!posChange) {
                    // newCurve runs newest first, so the Bezier written back keeps the newest
                    // point at the end of the list.
                    if(newCurve.Count >= Mathf.RoundToInt(moveSpeed * 2)) {
                        Vector3[] smoothCurve = MakeSmoothCurve(newCurve.ToArray(), 1f);

                        for(int i = linePositions.Count - 1; i > linePositions.Count - 1 - Mathf.RoundToInt(moveSpeed * 2); i--) {
                            linePositions[i] = smoothCurve[linePositions.Count - 1 - i];
                        }

                        newCurve = new List<Vector3>();
                    }
                }

            } else {
                // Clears the wall-jump record, so a following wall jump is not treated as a
                // repeat.
                lastPos = Vector3.zero;

                if(linePositions.Count > Mathf.RoundToInt(moveSpeed) * 2 + 1) {
                    for(int i = finalIndex; i > finalIndex - Mathf.RoundToInt(moveSpeed); i--) {     
                        newCurve.Add(linePositions[i]);
                    }
                }

                if(newCurve.Count >= Mathf.RoundToInt(moveSpeed * 2)) {
                    Vector3[] smoothCurve = MakeSmoothCurve(newCurve.ToArray(), 1f);

                    for(int i = linePositions.Count - 1; i > linePositions.Count - 1 - Mathf.RoundToInt(moveSpeed * 2); i--) {
                        linePositions[i] = smoothCurve[linePositions.Count - 1 - i];
                    }

                    newCurve = new List<Vector3>();
                }
            }

            // Records the kind of obstacle for the next one; a slide is any lineHeight below 1,
            // and slideCount counts slides in a row.
            lastWasWalljump = obj.isWallJump;
            lastWasSlide = obj.lineHeight < 1f ? true : false;
            if(lastWasSlide) {
                slideCount++;
            } else {
                slideCount = 0;
            }
            paused = true;
            // pauseTime is divided by moveSpeed, which gives seconds of held steering; a fresh gap
            // then starts.
            pausedTime = obj.pauseTime / moveSpeed;
            waitTime = getWaitTime();
        }
    }

    /// <summary>
    /// Spawns the pre-picked obstacle, records its kind and side, sets the target odds as in line
    /// mode, picks the next one and spaces it from this one.
    /// </summary>
    private void GenerateObstacleClassicly() {
        if(bTimer <= 0f) {
            beatCount++;
            bTimer = beatTime;
        }

        if(waitTime <= 0f) {
            GameObject o = (GameObject)Instantiate(nextObstacle, spawnPos.position, Quaternion.identity);
            Obstacle obj = o.GetComponent<Obstacle>();
            height = obj.lineHeight;
            obj.target.SetActive(false);
            lastWasWalljump = obj.isWallJump ? true : false;
            lastWasSlide = obj.lineHeight < 1f ? true : false;
            // Counts slides and wall jumps in a row; any other kind resets the count.
            slideCount = lastWasSlide ? slideCount + 1 : 0;
            wallRunCount = lastWasWalljump ? wallRunCount + 1 : 0;
            // pos is set on the candidate components in PickNextObstacle; shared obstacles there
            // take the previous lastObPos.
            lastObPos = obj.pos;

            float ranVal = Random.Range(0f, 1f);
            if(beatCount >= 3) {
                if(beatCount < 5) {
                    if(bassReader.value > 0.875f) {
                        if(ranVal >= 0.125f)
                            obj.target.SetActive(true);
                    } else {
                        if(ranVal >= 0.325f)
                            obj.target.SetActive(true);
                    }
                } else {
                    obj.target.SetActive(true);
                }
            }
            beatCount = 0;

            PickNextObstacle();
            waitTime = getAjustedWaitTime();
        }
    }

    /// <summary>
    /// Builds a weighted list from the four obstacle sets and draws nextObstacle from it. pos is
    /// set on each candidate: shared ones take lastObPos, left -1, right 1 and middle 0.
    /// </summary>
    private void PickNextObstacle() {
        List<GameObject> obList = new List<GameObject>();

        for(int i = 0; i < obstacles.allObstacles.Length; i++) {
            bool canAdd = true;

            Obstacle ob = obstacles.allObstacles[i].GetComponent<Obstacle>();
            ob.pos = lastObPos;

            // No shared or middle slide after three slides in a row.
            if(slideCount >= 3 && ob.lineHeight < 1f) canAdd = false;

            if(canAdd)
                obList.Add(obstacles.allObstacles[i]);
        }
        
        for(int i = 0; i < obstacles.leftObstacles.Length; i++) {
            bool canTwice = false;
            bool canAdd = true;

            Obstacle ob = obstacles.leftObstacles[i].GetComponent<Obstacle>();
            ob.pos = -1;

            // A left wall jump is barred after a right-side wall jump or slide, and at difficulty
            // 3 after any right-side obstacle. It is listed twice, doubling its odds, unless the
            // last obstacle was a wall jump.
            if(ob.isWallJump) {
                if(lastObPos == 1) {
                    if(lastWasWalljump || lastWasSlide) {
                        canAdd = false;
                    }
                    if(InfoController.instance.difficulty == 3) 
                        canAdd = false;
                }
                if(wallRunCount < 1) {
                    canTwice = true;
                }
            } else if(ob.lineHeight < 1f) {
                if(slideCount >= 3) 
                    canAdd = false;
                if(lastWasWalljump) {
                    if(lastObPos == 1 || InfoController.instance.difficulty == 3) 
                        canAdd = false;
                }
            }

            if(canAdd) {
                obList.Add(obstacles.leftObstacles[i]);
                if(canTwice) {
                    obList.Add(obstacles.leftObstacles[i]);
                }
            }
        }

        for(int i = 0; i < obstacles.rightObstacles.Length; i++) {
            bool canTwice = false;
            bool canAdd = true;

            Obstacle ob = obstacles.rightObstacles[i].GetComponent<Obstacle>();
            ob.pos = 1;

            // Same rules as the left set, mirrored, except that difficulty 3 does not bar right
            // wall jumps.
            if(ob.isWallJump) {
                if(lastObPos == -1) {
                    if(lastWasWalljump || lastWasSlide) {
                        canAdd = false;
                    }
                }
                if(wallRunCount < 1) {
                    canTwice = true;
                }
            } else if(ob.lineHeight < 1f) {
                if(slideCount >= 3) 
                    canAdd = false;
                if(lastWasWalljump) {
                    if(lastObPos == -1 || InfoController.instance.difficulty == 3) 
                        canAdd = false;
                }
            }

            if(canAdd) {
                obList.Add(obstacles.rightObstacles[i]);
                if(canTwice) {
                    obList.Add(obstacles.rightObstacles[i]);
                }
            }
        }

        for(int i = 0; i < obstacles.midObstacles.Length; i++) {
            bool canAdd = true;

            Obstacle ob = obstacles.midObstacles[i].GetComponent<Obstacle>();
            ob.pos = 0;

            if(slideCount >= 3 && ob.lineHeight < 1f) canAdd = false;

            if(canAdd)
                obList.Add(obstacles.midObstacles[i]);
        }

        // Uniform draw, so an entry listed twice is twice as likely.
        int ran = Random.Range(0, obList.Count);

        nextObstacle = obList[ran];
    }

    /// <summary>
    /// The middle band is ±1.25 around x = 0.
    /// </summary>
    private void SetRanges() {
        float playableDistance = 2.5f;
        mid = new Range(-(playableDistance / 2f), (playableDistance / 2f));
    }

    /// <summary>
    /// Maps the newest line x to a side: above 1.25 is 1, below -1.25 is -1, else 0. For example, x
    /// = 2 gives 1.
    /// </summary>
    private int GetPosNumber() {
        int ret = 0;
        float x = linePointHolder.x;
        if(x > mid.max) {
            ret = 1;
        } else if(x < mid.min) {
            ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// Samples a Bezier curve that uses every input point as a control point, by de Casteljau
    /// reduction. It returns n * round(smoothness) points at even t from 0 to 1, so the first and
    /// last match the input ends. With 12 points and smoothness 1, t steps by 1/11.
    /// </summary>
    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness){
		List<Vector3> points;
		List<Vector3> curvedPoints;
		int pointsLength = 0;
		int curvedLength = 0;
		
		if(smoothness < 1.0f) {
            smoothness = 1.0f;
        }
		
		pointsLength = arrayToCurve.Length;
		
		curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
		curvedPoints = new List<Vector3>(curvedLength);
		
		float t = 0.0f;
		for(int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++){
			t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);
			
			// Each sample starts from a fresh copy, because the reduction overwrites points in
			// place until points[0] holds the curve point.
			points = new List<Vector3>(arrayToCurve);
			
			for(int j = pointsLength - 1; j > 0; j--){
                for(int i = 0; i < j; i++){
				    points[i] = (1 - t) * points[i] + t * points[i+1];
			    }
			}
			
			curvedPoints.Add(points[0]);
		}
				
		return(curvedPoints.ToArray());
	}

    /// <summary>
    /// Reacts only to a change: when the app pauses, the game pauses if it isn't already. Resuming
    /// does not unpause, and isPaused keeps Update from treating the stopped audio as the end of
    /// the run.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
 		if(isPaused != pauseStatus) {
            isPaused = pauseStatus;
            if(isPaused && !GameController.instance.paused) {
                GameController.instance.Pause();
            }
        }
    }

    /// <summary>
    /// Mutes the music and shakes the screen at most once per hurtTimer window. Outside practice it
    /// costs a life and redraws the hearts: from 3 to 2 lives, hearts 0 and 1 show life and heart 2
    /// shows hurt.
    /// </summary>
    public void HurtPlayer() {
        if(!hurtBool) {
            SFXController.instance.PlayHurtSFX();
            playerMove.ShakeScreen();
            playersSource.outputAudioMixerGroup.audioMixer.SetFloat("musicVol", -80f);
            if(!InfoController.instance.isInPractice) {
                lives--;

                for(int i = 0; i < hearts.Count; i++) {
                    hearts[i].GetComponent<Image>().sprite = i < lives ? life : hurt;
                }

                // At zero lives the run fails: it either finishes, or switches to practice mode,
                // where the hearts are removed and isInPractice stops further life loss.
                if(lives <= 0) {
                    failed = true;
                    if(!InfoController.instance.goToPracticeMode) {
                        Finish();
                    } else {
                        for(int i = 0 ; i < hearts.Count; i++) {
                            Destroy(hearts[i]);
                        }

                        hearts = null;
                        InfoController.instance.isInPractice = true;
                        practiceUI.SetActive(true);
                    }
                }
            }
            hurtBool = true;
            hurtTimer = 0.5f;
        }
    }

    /// <summary>
    /// Like getWaitTime, but subtracts ajust() in world units before converting: a 6.5 gap with
    /// ajust 3 becomes 3.5, about 0.29 s at speed 12. A negative ajust lengthens the gap.
    /// </summary>
    private float getAjustedWaitTime() {
        float time = 0f;
        float val = (highReader.value + bassReader.value) / 2f;
        val = Mathf.Clamp(val, 0f, 1f);
        time = maxDistanceBetween - (maxDistanceBetween - minDistanceBetween) * (val);
        time -= ajust();
        time /= moveSpeed;
        return time;
    }

    /// <summary>
    /// Adjusts the gap from how nextObstacle relates to the last one. With min 5: a plain one after
    /// a plain one on the same side gives 3; a slide after a slide on the same side gives 2; any
    /// other same-side pair gives -2.
    /// </summary>
    private int ajust() {
        int val = 0;
        Obstacle newO = nextObstacle.GetComponent<Obstacle>();

        if(newO.pos == lastObPos) {
            if(!newO.isWallJump && newO.lineHeight >= 1f && !lastWasWalljump && !lastWasSlide) {
                val = Mathf.RoundToInt(minDistanceBetween * 0.6666f);
            } else if(newO.lineHeight < 1f && lastWasSlide) {
                val = Mathf.RoundToInt(minDistanceBetween * 0.3333f);
            } else {
                Debug.Log("walljump");
                val = -Mathf.RoundToInt(minDistanceBetween * 0.3333f);
            }
        } else if(Mathf.Abs(newO.pos - lastObPos) <= 1) {
            val = Mathf.RoundToInt(minDistanceBetween * 0.3333f);
        } else if(!newO.isWallJump && newO.lineHeight >= 1f && !lastWasWalljump && !lastWasSlide) {
            val = Mathf.RoundToInt(minDistanceBetween * 0.3333f);
        } else if(newO.isWallJump) {
            val = -Mathf.RoundToInt(minDistanceBetween * 0.3333f);
        }

        return val;
    }
}
