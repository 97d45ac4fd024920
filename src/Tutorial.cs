/*
 * Runs a step-by-step tutorial scene. Each frame, Update shows the localized hint for the current
 * tutorialState, checks that step's input or scene condition, and once both satisfaction flags are
 * set it passes through a "Good job!" pause into the next step. Some steps set up their own test
 * by spawning fake enemies or obstacles. After the last entry of information it records a Steam
 * stat and loads scene 1. The component also receives AudioProcessor callbacks: beats fire the
 * player's Shooter, and spectrum data scales two mirrored rows of bars. waiting, finished and
 * waitTimer together decide which of three phases Update runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour, AudioProcessor.AudioCallbacks
{
    [Header("Vis.")]
    public GameObject spectrumObj;
    public Transform holder;

    [Header("Seq.")]
    public Transform enemySpawn;
    public Transform obstacleSpawn;
    public GameObject fakeEnemy;
    public Text tutorialInfo;
    public int tutorialState;
    /// <summary>
    /// Hint per step, indexed directly by tutorialState. Its length also marks where the tutorial
    /// ends, since reaching it sets finished.
    /// </summary>
    public string[] information; 
    public string finishedText;
    /// <summary>
    /// A step completes only when both flags are true. Steps with a single condition set both at
    /// once, and both are cleared whenever the step advances.
    /// </summary>
    public bool satifiedOne;
    public bool satifiedTwo;
    /// <summary>
    /// Prefabs used in order in steps 8 and 9, indexed by dodged. Every entry needs an Obstacle
    /// component with a target.
    /// </summary>
    public GameObject[] obstacleTestOne;

    [Header("Time.")]
    public Vector3 localStartPos = Vector3.zero;
    /// <summary>
    /// Seconds the "Good job!" message stays up after a step is completed, before the next step
    /// begins.
    /// </summary>
    public float waitTime = 3f;
    bool waiting;
    /// <summary>
    /// Shared countdown. While waiting it times the message. Outside it, it is a 1 or 5 second
    /// cooldown set on each advance that stops the new step from completing until it reaches zero.
    /// </summary>
    float waitTimer;

    PlayerMovement player;
    Shooter playerShooter;
    AudioProcessor processor;
    List<Transform> spectrumTransR = new List<Transform>();
    List<Transform> spectrumTransL = new List<Transform>();
    AudioSource source;
    /// <summary>
    /// Spawn position recorded when the current obstacle is created; passing its z counts as a
    /// dodge.
    /// </summary>
    Vector3 passThis = Vector3.zero;
    /// <summary>
    /// Set once the spectrum bars are built on the first onSpectrum call.
    /// </summary>
    bool generated;
    bool finished;
    /// <summary>
    /// Seconds the shoot input has been held without release in step 6.
    /// </summary>
    float holdingMouse;
    GameObject obstacleTest;
    int dodged;

    void Start()
    {
        if (FindObjectOfType<Shooter>())
        {
            playerShooter = FindObjectOfType<Shooter>();
        }

        if (FindObjectOfType<PlayerMovement>())
        {
            player = FindObjectOfType<PlayerMovement>();
        }

        source = GetComponent<AudioSource>();
        // Music plays at a quarter of the saved music volume, so 0.8 gives 0.2.
        source.volume = InfoController.instance.musicVolume * 0.25f;
        processor = GetComponent<AudioProcessor>();
        processor.addAudioCallback(this);
        processor.StartProcessor();

        // Localized once here; Update shows this text throughout the final countdown.
        finishedText = LanguageController.instance.UpdateSpecficText(finishedText);
    }

    // Update is called once per frame
    void Update()
    {
        // Exit works in any phase. It returns the cursor under KeyController's transform and loads
        // scene 1 without recording completion.
        if (Input.GetButtonDown("Exit"))
        {
            KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
            SceneManager.LoadScene(1);
        }

        if (waiting)
        {
            if (!finished)
            {
                // Set and localized every frame while the pause runs.
                tutorialInfo.text = "Good job!";
                tutorialInfo.text = LanguageController.instance.UpdateSpecficText(tutorialInfo.text);

                if (waitTimer > 0f)
                {
                    waitTimer -= Time.deltaTime;
                }
                else
                {

                    // Pause over: clear both flags, move to the next step, then prepare whatever
                    // that step needs.
                    satifiedOne = false;
                    satifiedTwo = false;
                    waiting = false;
                    tutorialState++;


                    if (tutorialState == 7)
                    {
                        // Step 7 starts with one fake enemy at the spawn point to lock on to.
                        GameObject instance = Instantiate(fakeEnemy, enemySpawn);
                        instance.transform.localPosition = Vector3.zero;
                    }
                    else if (tutorialState == 8 || tutorialState == 9)
                    {
                        dodged = 0;
                    }
                    else if (tutorialState == 10)
                    {
                        // Step 10 spawns 12 fake enemies around enemySpawn. x and y come from a
                        // circle of radius 3.25 and z from -3.75 to 3.75, so a circle roll of
                        // (0.4, -0.2) with z 0.5 gives local (1.3, -0.65, 0.5).
                        for (int i = 0; i < 12; i++)
                        {
                            Vector3 spawnOffset = Vector3.zero;
                            spawnOffset = Random.insideUnitCircle * 3.25f;
                            spawnOffset.z = Random.Range(-3.75f, 3.75f);
                            GameObject instance = Instantiate(fakeEnemy, enemySpawn.position, Quaternion.identity);
                            instance.transform.SetParent(enemySpawn);
                            instance.transform.localPosition = spawnOffset;
                        }
                    }
                    else if (tutorialState >= information.Length)
                    {
                        // Past the last hint: switch to the finished phase while staying in
                        // waiting, so following frames take the final branch.
                        finished = true;
                        waiting = true;
                    }

                    // Cooldown for the new step, also used as the final countdown once finished.
                    // Steps 0 to 2 and 4 get 1 second; every other step gets 5 seconds.
                    if (tutorialState > 2 && tutorialState != 4)
                    {
                        waitTimer = 5f;
                    }
                    else
                    {
                        waitTimer = 1f;
                    }
                }
            }
            else
            {
                // Finished phase: show the closing text until the countdown ends, then leave.
                tutorialInfo.text = finishedText; 
                if (waitTimer > 0f)
                {
                    waitTimer -= Time.deltaTime;
                }
                else
                {
                    KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                    // The completion stat is stored only when Steam is initialized; the scene
                    // change happens either way.
                    if (SteamManager.Initialized)
                    {
                        Steamworks.SteamUserStats.SetStat("DIDTUT", 1);
                        Steamworks.SteamUserStats.StoreStats();
                        InfoController.instance.UpdateStats();
                    }

                    SceneManager.LoadScene(1);
                }
            }
        }
        else
        {
            if (!finished)
            {
                if (waitTimer > 0f)
                {
                    // The cooldown from the last advance runs down here while the new hint is
                    // already shown.
                    waitTimer -= Time.deltaTime;
                }
                
                string info = information[tutorialState];

                // Localize first, then swap placeholder words for the player's bound keys.
                // SLIDETWO must be replaced before SLIDE, or SLIDE would match inside it and leave
                // TWO behind.
                info = LanguageController.instance.UpdateSpecficText(info);
                if (info.Contains("SLIDETWO")) { info = info.Replace("SLIDETWO", KeyController.instance.slideTwo.ToString().ToUpper()); }
                if (info.Contains("SLIDE")) { info = info.Replace("SLIDE", KeyController.instance.slide.ToString().ToUpper()); }
                if (info.Contains("JUMP")) { info = info.Replace("JUMP", KeyController.instance.jump.ToString().ToUpper()); }
                if (info.Contains("SHOOT")) { info = info.Replace("SHOOT", KeyController.instance.shoot.ToString().ToUpper()); }
                if (info.Contains("LOCKON")) { info = info.Replace("LOCKON", KeyController.instance.lockOn.ToString().ToUpper()); }
                // These run after the key names are inserted, so they also shorten those names. A
                // name reading Mouse0 ends up as LMB, and one reading LeftControl becomes
                // LEFTCONTROL, then LCONTROL, then LCTRL.
                if (info.Contains("MOUSE0")) { info = info.Replace("MOUSE0", "LMB"); }
                if (info.Contains("MOUSE1")) { info = info.Replace("MOUSE1", "RMB"); }
                if (info.Contains("MOUSE2")) { info = info.Replace("MOUSE2", "MMB"); }
                if (info.Contains("LEFT")) { info = info.Replace("LEFT", "L"); }
                if (info.Contains("RIGHT")) { info = info.Replace("RIGHT", "R"); }
                if (info.Contains("CONTROL")) { info = info.Replace("CONTROL", "CTRL"); }
                tutorialInfo.text = info;

                switch (tutorialState)
                {
                    case 0:
                        // Step 0 needs movement both ways. Each flag stays set once seen, so left
                        // and right can come on different frames.
                        if (Input.GetAxisRaw("Horizontal") < 0f)
                        {
                            satifiedOne = true;
                        }
                        if (Input.GetAxisRaw("Horizontal") > 0f)
                        {
                            satifiedTwo = true;
                        }
                        break;
                    case 1:
                        if (Input.GetKey(KeyController.instance.jump) || Input.GetButton("ControllerJump"))
                        {
                            satifiedOne = true;
                            satifiedTwo = true;
                        }
                        break;
                    case 2:
                        // Sliding is read from KeyController rather than from input directly.
                        if (KeyController.instance.sliding)
                        {
                            satifiedOne = true;
                            satifiedTwo = true;
                        }
                        break;
                    case 3:
                        // Step 3 sets only the first flag; the second is not set anywhere in this
                        // method.
                        if (Input.GetKey(KeyController.instance.jump) || Input.GetButton("ControllerJump"))
                        {
                            satifiedOne = true;
                        }
                        break;
                    case 6:
                        // Pressing shoot sets the first flag. The second needs the input held for
                        // more than 3 seconds, and letting go resets the count.
                        if (Input.GetKey(KeyController.instance.shoot) || Input.GetAxisRaw("ControllerShoot") >= 1f)
                        {
                            satifiedOne = true;
                            holdingMouse += Time.deltaTime;
                            if (holdingMouse > 3f)
                            {
                                satifiedTwo = true;
                            }
                        }
                        else
                        {
                            holdingMouse = 0f;
                        }
                        break;
                    case 7:
                        // Lock-on input sets only the first flag here.
                        if (Input.GetKey(KeyController.instance.lockOn) || Input.GetAxisRaw("ControllerLockOn") >= 1f)
                        {
                            satifiedOne = true;
                        }
                        break;
                    default:
                        break;
                }

                // During step 7, a new fake enemy appears whenever no Animator on an object tagged
                // LockOnable remains, so there is always a target.
                if (tutorialState == 7)
                {
                    bool noTargetLeft = true;
                    Animator[] allAnimators = FindObjectsOfType<Animator>();

                    foreach (Animator animator in allAnimators)
                    {
                        if (animator.gameObject.tag == "LockOnable")
                        {
                            noTargetLeft = false;
                        }
                    }

                    if (noTargetLeft)
                    {
                        GameObject instance = Instantiate(fakeEnemy, enemySpawn);
                        instance.transform.localPosition = Vector3.zero;
                        noTargetLeft = false;
                    }
                }
                else if ((tutorialState == 8 || tutorialState == 9) && dodged < obstacleTestOne.Length)
                {
                    // Each pass records the spawn z. Moving beyond it counts as a dodge and moves
                    // on to the next obstacle in the array. Stopping or moving backwards removes
                    // the obstacle so the same one respawns on the next frame. Once all are dodged,
                    // nothing more spawns.
                    if (obstacleTest == null)
                    {
                        passThis = obstacleSpawn.position;
                        obstacleTest = Instantiate(obstacleTestOne[dodged], obstacleSpawn.position, Quaternion.identity);
                        // The obstacle's target is shown only in step 9.
                        obstacleTest.GetComponent<Obstacle>().target.SetActive(tutorialState == 9 ? true : false);
                    }
                    else if (player.transform.position.z > passThis.z)
                    {
                        Destroy(obstacleTest);
                        dodged++;
                        if (dodged >= obstacleTestOne.Length)
                        {
                            satifiedOne = true;
                            satifiedTwo = true;
                        }
                    }
                    else if (player.controller.velocity.z <= 0f)
                    {
                        Destroy(obstacleTest);
                    }
                }
                else if (tutorialState == 10)
                {
                    // Step 10 completes once no Animator on an object tagged LockOnable remains in
                    // the scene.
                    bool noEnemyLeft = true;
                    Animator[] allAnimators = FindObjectsOfType<Animator>();

                    foreach (Animator animator in allAnimators)
                    {
                        if (animator.gameObject.tag == "LockOnable")
                        {
                            noEnemyLeft = false;
                        }
                    }

                    if (noEnemyLeft)
                    {
                        satifiedOne = true;
                        satifiedTwo = true;
                    }
                }

                // A completed step is accepted only after the cooldown has run out. It then starts
                // the waitTime pause shown as "Good job!".
                if (satifiedOne && satifiedTwo && waitTimer <= 0f)
                {
                    waitTimer = waitTime;
                    waiting = true;
                }
            }            
        }
    }

    /// <summary>
    /// Beat callback: on each beat, the Shooter found in Start runs Shoot, Release and
    /// RegularShooting(true) in that order. Nothing happens if no Shooter was found.
    /// </summary>
    public void onOnbeatDetected()
    {
        if (playerShooter != null)
        {
            playerShooter.Shoot();
            playerShooter.Release();
            playerShooter.RegularShooting(true);
        }
    }

    /// <summary>
    /// Spectrum callback. With no holder it does nothing; otherwise it builds the bars once and
    /// rescales them on every call.
    /// </summary>
    public void onSpectrum(float[] spectrum)
    {
        if (holder == null)
        {
            return;
        }

        if (!generated)
        {
            // Right row at +x, turned 180 degrees about y, with one bar per band spaced 1 unit
            // along z from localStartPos.z.
            for (int i = 0; i < spectrum.Length; i++)
            {
                GameObject vis = Instantiate(spectrumObj, transform.position, Quaternion.identity);
                vis.transform.SetParent(holder);
                vis.transform.localPosition = new Vector3(localStartPos.x, localStartPos.y, i + localStartPos.z);
                vis.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                spectrumTransR.Add(vis.transform);
            }

            // Left row mirrors it at -x with no rotation.
            for (int i = 0; i < spectrum.Length; i++)
            {
                GameObject vis = Instantiate(spectrumObj, transform.position, Quaternion.identity);
                vis.transform.SetParent(holder);
                vis.transform.localPosition = new Vector3(-localStartPos.x, localStartPos.y, i + localStartPos.z);
                vis.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                spectrumTransL.Add(vis.transform);
            }

            generated = true;
        }

        // Both lists were sized from the first spectrum, and each later call indexes them by its
        // own length.
        for (int i = 0; i < spectrum.Length; i++)
        {
            // Height is the band times 25, rounded to steps of 0.1. A band of 0.0123 gives
            // round(3.075) = 3, then 0.3.
            float value = (Mathf.Round(spectrum[i] * 250f)) / 10f;
            spectrumTransR[i].localScale = new Vector3(1f, value, 1f);
            spectrumTransL[i].localScale = new Vector3(1f, value, 1f);
        }
    }
}
