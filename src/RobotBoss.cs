/*
 * Runs a robot boss that waits a number of accepted beats between attacks and then picks one of
 * three at random. The attacks are a two-beam lazer shot aimed by AimVisual objects, a run of
 * rockets from two alternating spawns, or a phase where the body retreats and spawns obstacles.
 * Update advances each attack's timers and decides when it ends, Attack fires the shots and
 * spawns, and Beat counts down both the wait and the lazer lock. Damage raises affect as health
 * falls, which speeds the scaled timers and changes the attack odds. It also pushes back a player
 * who stalls behind a marker that advances at player speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotBoss : Boss
{
    public enum RobotAttack
    {
        rockets,
        lazerShot,
        spawnObstacles

    }
    [Header("Robot Boss Variables")]
    public RobotAttack attack;
    public Transform body;
    public Transform playerPos;
    private float moveSpeed;
    private Vector3 startPos;
    [Header("Attacking Variables")]
    public bool attacking;
    public int attackNumber;
    public float returnSpeed = 2.5f;
    public int waitTime = 15;
    /// <summary>
    /// Ranges from 0 to 3 and is set by Damage. Higher values shorten every timer that is
    /// decremented through time() and change the odds in ChangeAttack.
    /// </summary>
    public int affect;
    /// <summary>
    /// Counts accepted beats left before ChangeAttack runs. It counts beats, not seconds.
    /// </summary>
    private int timer;
    [Header("Rockets Variables")]
    public Transform rocketSpawn;
    public Transform rocketSpawn2;
    public Transform rocketParent;
    public GameObject rocket;
    public int shootRockets = 10;
    public float power = 10f;
    public float shootSpeed = 1f;
    private int rocketsShot;
    private float rTimer;
    /// <summary>
    /// Switches between 1 and 2 on every rocket, so shots alternate between rocketSpawn and
    /// rocketSpawn2.
    /// </summary>
    private int spawnNumber = 1;
    [Header("Lazer Shot Variables")]
    public GameObject bigLazer;
    public AimVisual aimVisual;
    public AimVisual aimVisual2;
    public GameObject lazerObj;
    public GameObject lazerObj2;
    public float rocketsChance;
    public bool shootRocketsToo;
    /// <summary>
    /// Counts down one per accepted beat while locking. When it reaches 0, the lock ends and the
    /// shot delay starts.
    /// </summary>
    private int beatsTillShoot;
    public int lockingTime = 20;
    public float shotWait = 0.5f;
    private bool shot;
    private bool locking;
    private float sTimer;
    [Header("Obstacles Spawn Variables")]
    public Transform spawn;
    public ObstaclesHolder obstacles;
    public Transform protector;
    public float hideZ = 18.75f;
    public float spawnTimer = 1.25f;
    public float hideTimer = 0.75f;
    public int spawnObstacles = 10;
    public BossHurters[] hurters;
    private int spawnedObstacles;
    private bool hiding;
    private bool lastWasSlide;
    private bool lastWasWalljump;
    private bool fellBehind;
    private float hideSpeed;
    private float oTimer;
    private float hTimer;
    /// <summary>
    /// Enforces a minimum gap between accepted beats. Beat ignores any call that arrives before
    /// this timer reaches 0.
    /// </summary>
    private float bTimer;
    private float bTime = 0.125f;
    public override void Start()
    {
        // The player must be found before UpdateStats, which writes player.speed. moveSpeed is
        // read afterwards, so it picks up the speed for the chosen difficulty.
        BossFight.instance.player = FindObjectOfType<PlayerMovement>();

        UpdateStats();
        base.Start();
        moveSpeed = BossFight.instance.player.speed;

        startPos = body.localPosition;
        bTime = BossFight.instance.playerShooter.beatFirerate;

        aimVisual.gameObject.SetActive(false);
        aimVisual2.gameObject.SetActive(false);

        bTimer = 0;
        sTimer = 0;
        oTimer = 0;
        rTimer = 0;

        // The first attack comes after half the wait. This uses integer division, so a wait of 15
        // gives 7 beats.
        timer = waitTime / 2;
    }
    public override void Update()
    {
        base.Update();

        // Advances the marker at player speed. PlayerCheck uses it as the position the player
        // should keep up with.
        playerPos.position += Vector3.forward * Time.deltaTime * BossFight.instance.player.speed;

        if (bTimer > 0)
        {
            // Uses time(), so at affect 2 this timer runs about 1.78 times faster than real time.
            bTimer -= time();
        }
        PlayerCheck();
        if (attacking)
        {
            if (sTimer > 0)
            {
                sTimer -= time();
            }
            if (attack == RobotAttack.lazerShot)
            {
                if (aimVisual && aimVisual2 && locking)
                {
                    // Fades the aim visuals from white to black as the lock counts down. For
                    // example, 10 of 20 beats left gives grey at 0.5.
                    float c = ((float)beatsTillShoot / (float)lockingTime);
                    Color target = new Color(c, c, c, 1);
                    aimVisual.GetComponent<Renderer>().material.SetColor("_Color", target);
                    aimVisual2.GetComponent<Renderer>().material.SetColor("_Color", target);
                    aimVisual.GetComponent<Renderer>().material.SetColor("_EmissionColor", target);
                    aimVisual2.GetComponent<Renderer>().material.SetColor("_EmissionColor", target);

                    // Once the lock finishes, the aims freeze in place, and Attack fires only
                    // after sTimer (shotWait) has run out.
                    if (beatsTillShoot <= 0)
                    {
                        sTimer = shotWait;
                        beatsTillShoot = lockingTime;
                        aimVisual.follow = false;
                        aimVisual2.follow = false;
                        locking = false;
                    }

                    // During a lazer attack, the rocket cooldown only counts down while the aims
                    // are still locking.
                    if (shootRocketsToo & rTimer > 0)
                    {
                        rTimer -= Time.deltaTime;
                    }
                }
                if (lazerObj != null && lazerObj2 != null)
                {
                    // The beams re-aim every frame at the frozen aim point, at the player's
                    // current depth.
                    lazerObj.GetComponent<BigLazer>().goTo = new Vector3(aimVisual.pos.x, aimVisual.pos.y, BossFight.instance.player.transform.position.z);
                    lazerObj2.GetComponent<BigLazer>().goTo = new Vector3(aimVisual2.pos.x, aimVisual2.pos.y, BossFight.instance.player.transform.position.z);
                }
                else if (shot)
                {
                    // When either beam object is gone after firing, the aims are hidden and the
                    // next wait is halved.
                    aimVisual.gameObject.SetActive(false);
                    aimVisual2.gameObject.SetActive(false);
                    EndAttack(true);
                }
            }
            else if (attack == RobotAttack.spawnObstacles)
            {
                if (hiding)
                {
                    // Moves the body toward hideZ. hideSpeed is used as a Lerp rate, so the
                    // approach slows as the body nears hideZ.
                    body.localPosition = new Vector3(body.localPosition.x, body.localPosition.y, Mathf.Lerp(body.localPosition.z, hideZ, Time.deltaTime * hideSpeed));

                    if (hTimer > 0)
                    {
                        hTimer -= Time.deltaTime;
                    }
                    else
                    {
                        hiding = false;
                    }
                }
                else
                {
                    // After hiding, the protector is shown and the hurters are turned off until
                    // the required number of obstacles has been spawned. The body stays at hideZ
                    // until the attack ends.
                    SetHurtersAcive(false);
                    protector.gameObject.SetActive(true);
                    if (oTimer > 0)
                    {
                        oTimer -= Time.deltaTime;
                    }
                    if (spawnedObstacles >= spawnObstacles)
                    {
                        SetHurtersAcive(true);
                        protector.gameObject.SetActive(false);
                        // This attack uses the full wait, while the other two use half.
                        EndAttack(false);
                    }
                }
            }
            else if (attack == RobotAttack.rockets)
            {
                if (rTimer > 0)
                {
                    rTimer -= Time.deltaTime;
                }
                // Attack fires rockets as rTimer allows, and this check ends the attack once the
                // count is met.
                if (rocketsShot >= shootRockets)
                {
                    EndAttack(true);
                }
            }
        }
        else
        {
            if (timer <= 0)
            {
                ChangeAttack();
            }
            // Between attacks, the body drifts back toward its starting depth at returnSpeed.
            body.localPosition = new Vector3(body.localPosition.x, body.localPosition.y, Mathf.Lerp(body.localPosition.z, startPos.z, Time.deltaTime * returnSpeed));
        }

        if (fellBehind)
        {
            // Clears the push-back flag once the player is within one unit of the marker, so
            // PlayerCheck can act again.
            if (BossFight.instance.player.transform.position.z >= playerPos.position.z - 1)
            {
                fellBehind = false;
            }
        }
    }
    /// <summary>
    /// Does nothing between attacks. Each branch fires only when its own cooldown has run out.
    /// </summary>
    public override void Attack()
    {
        if (!attacking)
        {
            return;
        }

        if (attack == RobotAttack.lazerShot)
        {
            // The lazer fires once per attack, and only after the lock has ended and shotWait has
            // elapsed.
            if (!locking && sTimer <= 0 && !shot)
            {
                ShootLazer();
            }
            if (shootRocketsToo && rTimer <= 0)
            {
                ShootRocket();
            }
        }
        else if (attack == RobotAttack.spawnObstacles)
        {
            if (oTimer <= 0 && !hiding)
            {
                SpawnObstacle();
                // The count is updated here, and Update ends the attack once it reaches
                // spawnObstacles.
                spawnedObstacles++;
                oTimer = spawnTimer;
            }
        }
        else if (attack == RobotAttack.rockets)
        {
            if (rTimer <= 0)
            {
                ShootRocket();
            }
        }
    }
    public override void Beat()
    {
        // The lock countdown and the wait both advance only on beats that pass the bTimer gap.
        if (bTimer <= 0)
        {
            if (attack == RobotAttack.lazerShot && attacking)
            {
                beatsTillShoot--;
            }
            if (timer > 0)
            {
                timer--;
            }

            bTimer = bTime;
        }
    }
    public override void Damage(float damage)
    {
        base.Damage(damage);

        // Health below 67.5% of maxHealth gives 1, below 37.5% gives 2 and below 25% gives 3. For
        // example, with maxHealth 2000, health 1000 gives 1 and health 700 gives 2.
        affect = health < maxHealth * 0.675f ? (health < maxHealth * 0.375f ? (health < maxHealth * 0.25f ? 3 : 2) : 1) : 0;
    }
    void ChangeAttack()
    {
        if (attacking)
        {
            return;
        }
        // Picks from 0 to 3 with the upper bound excluded. 0 is the lazer, 1 is obstacles, and 2
        // or 3 fall to the default case, so rockets are twice as likely.
        attackNumber = Random.Range(0, 4);
        if (affect >= 2 && attackNumber == 1)
        {
            float chance = Mathf.Pow(0.75f, affect);
            float rn = Random.Range(0f, 1f);
            // At affect 2, chance is 0.5625. A roll between 0.5625 and 0.84375 turns obstacles
            // into the lazer (about 28%), and any other roll keeps obstacles.
            attackNumber = rn > chance ? (rn > (chance * 1.5f) ? 1 : 0) : attackNumber;
        }
        switch (attackNumber)
        {
            case 0:
                attack = RobotAttack.lazerShot;
                locking = true;
                aimVisual.gameObject.SetActive(true);
                aimVisual2.gameObject.SetActive(true);
                aimVisual.follow = true;
                aimVisual2.follow = true;
                beatsTillShoot = lockingTime;
                shot = false;
                shootRocketsToo = false;

                float rn3 = Random.Range(0f, 1f);
                // Dividing by 0.75^affect raises the odds. For example, 0.25 at affect 2 becomes
                // about 0.44, and any result of 1 or more always adds rockets.
                if (rn3 < (rocketsChance / Mathf.Pow(0.75f, affect)))
                {
                    shootRocketsToo = true;
                    rTimer = 0;
                }
                break;
            case 1:
                attack = RobotAttack.spawnObstacles;
                spawnedObstacles = 0;

                // Sized so the retreat distance divided by hideTimer gives the Lerp rate used
                // while hiding.
                hideSpeed = (Mathf.Abs(body.localPosition.z - hideZ) / hideTimer);

                hiding = true;
                hTimer = hideTimer;
                oTimer = 0;
                break;
            default:
                attack = RobotAttack.rockets;
                rocketsShot = 0;
                rTimer = 0;
                break;

        }
        attacking = true;
    }
    void SpawnObstacle()
    {
        float bannerSize = 2.5f;
        Range range = new Range(-(bannerSize / 2), (bannerSize / 2));
        // The player counts as left below x = -1.25 and as right above x = 1.25; anything in
        // between is the middle.
        int direction = BossFight.instance.player.transform.position.x < range.min ? -1 : BossFight.instance.player.transform.position.x > range.max ? 1 : 0;
        List<GameObject> allAllowedObstacles = new List<GameObject>();
        // Every entry in allObstacles is always a candidate, and it is never filtered. It must
        // hold at least one entry so the pick below has something to choose.
        for (int i = 0; i < obstacles.allObstacles.Length; i++)
        {
            allAllowedObstacles.Add(obstacles.allObstacles[i]);
        }
        // Adds the side lists that do not match the player's side: right and mid when the player
        // is left, left and mid when right, and left and right when centred.
        switch (direction)
        {
            case -1:
                for (int i = 0; i < obstacles.rightObstacles.Length; i++)
                {
                    bool ok = true;
                    // After a slide obstacle, wall-jump obstacles from the side lists are left
                    // out.
                    if (lastWasSlide && obstacles.rightObstacles[i].GetComponent<Obstacle>().isWallJump)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        allAllowedObstacles.Add(obstacles.rightObstacles[i]);
                    }
                }
                for (int i = 0; i < obstacles.midObstacles.Length; i++)
                {
                    bool ok = true;
                    if (lastWasSlide && obstacles.midObstacles[i].GetComponent<Obstacle>().isWallJump)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        allAllowedObstacles.Add(obstacles.midObstacles[i]);
                    }
                }
                break;
            case 1:
                for (int i = 0; i < obstacles.leftObstacles.Length; i++)
                {
                    bool ok = true;
                    if (lastWasSlide && obstacles.leftObstacles[i].GetComponent<Obstacle>().isWallJump)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        allAllowedObstacles.Add(obstacles.leftObstacles[i]);
                    }
                }
                for (int i = 0; i < obstacles.midObstacles.Length; i++)
                {
                    bool ok = true;
                    if (lastWasSlide && obstacles.midObstacles[i].GetComponent<Obstacle>().isWallJump)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        allAllowedObstacles.Add(obstacles.midObstacles[i]);
                    }
                }
                break;
            default:
                for (int i = 0; i < obstacles.leftObstacles.Length; i++)
                {
                    bool ok = true;
                    if (lastWasSlide && obstacles.leftObstacles[i].GetComponent<Obstacle>().isWallJump)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        allAllowedObstacles.Add(obstacles.leftObstacles[i]);
                    }
                }
                for (int i = 0; i < obstacles.rightObstacles.Length; i++)
                {
                    bool ok = true;
                    if (lastWasSlide && obstacles.rightObstacles[i].GetComponent<Obstacle>().isWallJump)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        allAllowedObstacles.Add(obstacles.rightObstacles[i]);
                    }
                }
                break;
        }
        // The upper bound is exclusive, so every index in the list can be picked.
        int rn = Random.Range(0, allAllowedObstacles.Count);
        GameObject ob = Instantiate(allAllowedObstacles[rn], spawn.position, Quaternion.identity);
        Obstacle ob1 = ob.GetComponent<Obstacle>();
        ob1.target.gameObject.SetActive(false);
        // An obstacle whose lineHeight is below 1 counts as a slide, and this shapes the filtering
        // on the next spawn.
        lastWasSlide = ob1.lineHeight < 1 ? true : false;
        lastWasWalljump = ob1.isWallJump ? true : false;
    }
    void ShootRocket()
    {
        Transform spawn = spawnNumber == 1 ? rocketSpawn : rocketSpawn2;
        spawnNumber = spawnNumber == 1 ? 2 : 1;
        // The rocket is created with the spawn's rotation, which sets the forward direction it
        // flies along, and is parented under rocketParent.
        GameObject rock = Instantiate(rocket, spawn.position, spawn.rotation);
        rock.transform.SetParent(rocketParent);
        rock.GetComponent<Rocket>().power = power;
        rocketsShot++;
        // Every rocket counts toward rocketsShot, including ones fired alongside the lazer, and
        // each one restarts the cooldown.
        rTimer = shootSpeed;
    }
    public void ShootLazer()
    {
        // Each beam is parented to its aim visual and placed at its origin.
        lazerObj = Instantiate(bigLazer, aimVisual.transform);
        lazerObj.transform.localPosition = Vector3.zero;
        lazerObj.GetComponent<BigLazer>().goTo = new Vector3(aimVisual.pos.x, aimVisual.pos.y, BossFight.instance.player.transform.position.z);

        lazerObj2 = Instantiate(bigLazer, aimVisual2.transform);
        lazerObj2.transform.localPosition = Vector3.zero;
        lazerObj2.GetComponent<BigLazer>().goTo = new Vector3(aimVisual2.pos.x, aimVisual2.pos.y, BossFight.instance.player.transform.position.z);

        shot = true;
    }
    void PlayerCheck()
    {
        // Acts only when the controller's z velocity is exactly 0 and the player is more than 2
        // units behind the marker.
        if (Mathf.Abs(BossFight.instance.player.controller.velocity.z) <= 0)
        {
            if (BossFight.instance.player.transform.position.z < playerPos.position.z - 2 && !fellBehind)
            {
                HurtPlayer();
                // Snaps the player to the marker's depth. fellBehind stops this from happening
                // again until the player catches up.
                BossFight.instance.player.transform.position = new Vector3(BossFight.instance.player.transform.position.x, BossFight.instance.player.transform.position.y, playerPos.position.z);
                fellBehind = true;
            }
        }
    }
    void EndAttack(bool half)
    {
        // Halves the wait for the next attack when half is true, using integer division, so a wait
        // of 15 gives 7.
        timer = half ? waitTime / 2 : waitTime;
        attacking = false;
    }
    float time()
    {
        // For example, at affect 2 this returns deltaTime / 0.5625, which is about 1.78 times
        // deltaTime.
        return Time.deltaTime / Mathf.Pow(0.75f, affect);
    }
    void SetHurtersAcive(bool active)
    {
        for (int i = 0; i < hurters.Length; i++)
        {
            hurters[i].enabled = active;
            // Both the component and the collider are toggled, so the hurters neither run nor
            // collide.
            hurters[i].gameObject.GetComponent<Collider>().enabled = active;


        }
    }

    void UpdateStats()
    {
        // Overrides the inspector values only when an InfoController exists and difficulty is 0 to
        // 3; any other case keeps the defaults.
        if (InfoController.instance)
        {
            switch (InfoController.instance.difficulty)
            {
                case 0:
                    BossFight.instance.player.speed = 10;
                    maxHealth = 1500;
                    lives = 5;
                    waitTime = 15;
                    shootRockets = 15;
                    shootSpeed = 0.75f;
                    power = 10;
                    lockingTime = 25;
                    shotWait = 0.75f;
                    rocketsChance = 0.125f;
                    spawnTimer = 1.75f;
                    hideTimer = 1.25f;
                    spawnObstacles = 10;
                    break;
                case 1:
                    BossFight.instance.player.speed = 10;
                    maxHealth = 1750;
                    lives = 5;
                    waitTime = 10;
                    shootRockets = 20;
                    shootSpeed = 0.5f;
                    power = 10;
                    lockingTime = 20;
                    shotWait = 0.625f;
                    rocketsChance = 0.25f;
                    spawnTimer = 1.5f;
                    hideTimer = 1f;
                    spawnObstacles = 15;
                    break;
                case 2:
                    BossFight.instance.player.speed = 12;
                    maxHealth = 2000;
                    lives = 3;
                    waitTime = 5;
                    shootRockets = 25;
                    shootSpeed = 0.375f;
                    power = 15;
                    lockingTime = 15;
                    shotWait = 0.375f;
                    rocketsChance = 0.375f;
                    spawnTimer = 1.25f;
                    hideTimer = 0.75f;
                    spawnObstacles = 20;
                    break;
                case 3:
                    BossFight.instance.player.speed = 16;
                    maxHealth = 2500;
                    lives = 1;
                    waitTime = 5;
                    shootRockets = 30;
                    shootSpeed = 0.375f;
                    power = 15;
                    lockingTime = 10;
                    shotWait = 0.375f;
                    rocketsChance = 0.5f;
                    spawnTimer = 1;
                    hideTimer = 0.5f;
                    spawnObstacles = 20;
                    break;
            }
        }
    }
}
