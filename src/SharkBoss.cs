/*
 * Runs a shark boss that waits while counting beats, then picks one of three attacks at random. In
 * the laser attack it turns while a laser spawned at lazerSpawn fires. In the charge attack it
 * makes repeated charges along negative z. In the spawn attack it switches on an enemy spawner for
 * a set number of beats. Update moves the body each frame, Beat counts down the beat timers, and
 * Attack reads those timers to start or end each stage, so the three share wTimer, sTimer,
 * spawnTimer and timer. Difficulty sets the tuning at start, and damage raises affect, which
 * speeds up the scaled clock.
 */
using UnityEngine;

public class SharkBoss : Boss {
    [Header("Shark Boss Variables")]
    public SharkAttack attack;
    public enum SharkAttack { chargeAt, followLazer, spawnEnemies}

    public float returnSpeed = 2.5f;
    public Animator sharkAni;
    public Transform body;
    public HurtTrigger bodyHurtTrigger;
    /// <summary>
    /// Idle look direction. It gains a small step each idle frame and is reset to body.forward when
    /// the laser attack is picked.
    /// </summary>
    Vector3 aimDir;
    public float aimSpeed = 2f;
    /// <summary>
    /// Beats of idle between attacks. EndAttack uses half of it after the laser or charge attacks,
    /// e.g. 15 gives 7 by integer division.
    /// </summary>
    public int waitTime = 15;

    [Header("Attacking Variables")]
    public bool attacking;
    public int attackNumber;
    /// <summary>
    /// Damage stage from 0 to 3, set by Damage. Each step divides the scaled clock by 0.75 once
    /// more.
    /// </summary>
    public int affect;
    /// <summary>
    /// Beats left before the next attack is picked. Beat lowers it, and idle Update checks it.
    /// </summary>
    int timer;

    [Header("Spawn Enemies Variables")]
    public EnemyGenerator enemySpawner;
    public float spawnWaitTime = 0.375f;
    public float spawnRadius = 3.75f;
    public float zOffset = 3.75f;
    public int maxEnemies = 25;
    public Range beatTillEnemyAttack;
    public Range beatTillEnemySpawn;
    public int spawnTime = 20;
    /// <summary>
    /// Beats left in the enemy-spawn attack. Beat lowers it, and Attack ends the attack at zero.
    /// </summary>
    int spawnTimer;

    [Header("Charge Variables")]
    public Range xValues;
    public Range yValues;
    public int chargeTimes = 3;
    /// <summary>
    /// Local z the body jumps to after a charge has passed the player.
    /// </summary>
    public float returnZ = 30f;
    public float changePosSpeed = 3.75f;
    public float chargeSpeed = 30f;
    public int waitTillCharge = 5;
    Vector3 wantedPos;
    Vector3 startPos;
    bool charging;
    /// <summary>
    /// Charges started in the current charge attack. Once it reaches chargeTimes, the body returns
    /// home.
    /// </summary>
    int charged;

    [Header("Big Lazer Variables")]
    public GameObject lazerObj;
    public Transform lazerSpawn;
    bool shooting;
    bool finishedShooting;
    /// <summary>
    /// Current laser instance. It is kept after firing starts so Update can tell it to stop
    /// growing.
    /// </summary>
    GameObject lazerClone;
    public int waitTillShoot = 5;
    public int shootTime = 25;
    public int waitTillMouthShut = 15;
    public float aimWhileShootingSpeed = 1f;
    Vector3 dir;
    /// <summary>
    /// wTimer is reused for three waits: beats before firing, beats before the laser attack closes,
    /// and beats before each charge. sTimer counts firing beats.
    /// </summary>
    int wTimer, sTimer;

    //beat variables
    float bTimer;
    /// <summary>
    /// Least scaled time between two counted beats. Beat calls arriving sooner than this are
    /// ignored.
    /// </summary>
    float bTime = 0.125f;
    //attacking variables
    //Spawning enemies
    //Big laser
    //Charge

    public override void Start() {
        // Tuning is written before base.Start runs, so any use of lives or maxHealth there sees
        // the difficulty values.
        UpdateRates();
        base.Start();
        // Replaces the fight's player reference only when a PlayerMovement exists in the scene.
        if(FindObjectOfType<PlayerMovement>())
            BossFight.instance.player = FindObjectOfType<PlayerMovement>();

        Vector3 dir = BossFight.instance.player.transform.position - body.position;
        Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
        body.rotation = rot;
        // The first attack comes after half the idle wait.
        timer = waitTime/2;
        startPos = body.localPosition;
    }

    public override void Update() {
        base.Update();
        // The beat gate drains on the scaled clock, so at a higher affect Beat accepts beats more
        // often.
        if (bTimer > 0) {
            bTimer -= time();
        }
        if (attacking) {
            if(attack == SharkAttack.followLazer) {
                sharkAni.SetBool("charging", false);
                // Turn rate in degrees per second: aimSpeed while waiting to fire,
                // aimWhileShootingSpeed while firing.
                var speed = aimWhileShootingSpeed;
                if (!shooting) {
                    speed = aimSpeed;
                }
                else {
                    // Firing stops here once Beat has counted sTimer down. The laser is told to
                    // stop growing, and wTimer is reused for the beats until Attack closes the
                    // attack.
                    if(sTimer <= 0 && lazerClone) {
                        lazerClone.GetComponent<FollowLazer>().grow = false;
                        shooting = false;
                        finishedShooting = true;
                        wTimer = waitTillMouthShut;
                    }
                }
                // The target rotation looks along the vector from a point one unit below the
                // player to the body.
                var dir = body.position - (BossFight.instance.player.transform.position - Vector3.up);
                var rot = Quaternion.LookRotation(dir);

                body.rotation = Quaternion.RotateTowards(body.rotation, rot, speed * Time.deltaTime);
            }
            else if (attack == SharkAttack.chargeAt) {
                sharkAni.SetBool("charging", true);
                body.rotation = Quaternion.identity;
                if (!charging) {
                    // Between charges the body drifts back toward startPos.z at returnSpeed per
                    // second and snaps to it if it overshoots.
                    if (charged < chargeTimes) {
                        //return
                        if (body.localPosition.z > startPos.z) {
                            body.localPosition -= (Vector3.forward * Time.deltaTime) * returnSpeed;
                        }
                        else {
                            body.localPosition = new Vector3(body.localPosition.x,
                                body.localPosition.y, startPos.z);
                        }
                        // While Beat is still counting wTimer down, x and y ease toward the
                        // player's and are clamped to xValues and yValues. At zero the position
                        // holds until Attack starts the charge.
                        if (wTimer > 0) {  //wait to charge
                            var t = new Vector3(BossFight.instance.player.transform.position.x,
                                BossFight.instance.player.transform.position.y,
                                body.localPosition.z);

                            // The horizontal input axis shifts the target x by up to one unit
                            // either way.
                            float x = t.x + Input.GetAxis("Horizontal");
                            x = Mathf.Clamp(x, xValues.min, xValues.max);
                            
                            float y = Mathf.Clamp(t.y, yValues.min, yValues.max);

                            t = new Vector3(x, y, t.z);
                            body.localPosition = Vector3.Lerp(body.localPosition, t,
                                Time.deltaTime * changePosSpeed);
                        }
                    }
                    else { //finish attack
                        // After the last charge the body eases back to startPos. Within 0.1 units
                        // it snaps home and ends with the half wait.
                        body.localPosition = Vector3.Lerp(body.localPosition, startPos,
                            Time.deltaTime * returnSpeed);
                        if (Vector3.Distance(body.localPosition, startPos) < 0.1f) {
                            body.localPosition = startPos;
                            EndAttack(true);
                        }
                    }
                }
                else {
                    // A charge moves toward negative local z at chargeSpeed per second, e.g. 30 on
                    // difficulty 2.
                    body.localPosition -= (Vector3.forward * Time.deltaTime) * chargeSpeed;
                    // Once the body is 15 units past the player on world z, it jumps to returnZ
                    // and the wait restarts. The hurt trigger is cleared so the next charge can
                    // hit again.
                    if(body.position.z < BossFight.instance.player.transform.position.z - 15f) {
                        wTimer = waitTillCharge;
                        body.localPosition = new Vector3(body.localPosition.x,
                            body.localPosition.y, returnZ);
                        bodyHurtTrigger.hurt = false;
                        charging = false;
                    }
                }
            }
            else if (attack == SharkAttack.spawnEnemies) {
                // Spawner settings are pushed every frame of this attack, so changes to these
                // fields take effect at once.
                enemySpawner.maxEnemies = maxEnemies;
                enemySpawner.waitTime = spawnWaitTime;
                enemySpawner.enemyWaitTime = beatTillEnemyAttack;
                enemySpawner.spawnWait = beatTillEnemySpawn;
                enemySpawner.spawnRadius = spawnRadius;
                enemySpawner.zOffset = zOffset;
            }
        }
        else {
            // Idle: aimDir gains a normalized step of aimSpeed per second and the body looks along
            // it. The next attack is picked once Beat has run timer down.
            var dir = BossFight.instance.player.transform.position - body.position;
            aimDir += (body.forward - dir).normalized * Time.deltaTime* aimSpeed;
            body.LookAt(body.position + aimDir);
            if (timer <= 0) {
                ChangeAttack();
            }
        }
    }

    //start attack/shoot
    public override void Attack() {
        // Attack only advances stages; the timers it checks are counted down by Beat.
        if(attacking) {
            if (attack == SharkAttack.followLazer) {
                if(wTimer <= 0) {
                    if (!finishedShooting) {
                        // Fires at most one laser per stage. The laser is parented to lazerSpawn
                        // so it moves and turns with the body.
                        if (!lazerClone) {
                            lazerClone = Instantiate(lazerObj, lazerSpawn.position, lazerSpawn.rotation);
                            lazerClone.transform.SetParent(lazerSpawn);
                            sTimer = shootTime;
                            shooting = true;
                        }
                    }
                    else {
                        // After the closing wait, the body faces the player and the attack ends
                        // with the half wait.
                        EndFollowLazer();
                    }
                }
            }
            else if (attack == SharkAttack.chargeAt) {
                // A charge starts only when no charge is running and Beat has counted wTimer to
                // zero. charged counts charges started.
                if(!charging && wTimer <= 0) {  //start charge
                    charged++;
                    charging = true;
                }
            }
            else if (attack == SharkAttack.spawnEnemies) {
                // Once spawnTimer is counted out, the mouth-shut animation plays and the attack
                // ends with the full wait.
                if(spawnTimer <= 0) {  //stop spawning enemies
                    sharkAni.Play("shutmouth");
                    EndAttack(false);
                }
            }
        }
    }

    //beat
    public override void Beat() {
        // Only beats at least bTime of scaled time apart count. Each counted beat lowers the
        // timers of the current attack and the idle timer.
        if (bTimer <= 0) {
            if (attack == SharkAttack.followLazer) {
                if (!shooting && wTimer > 0) {
                    wTimer--;
                }
                if (shooting && sTimer > 0) {
                    sTimer--;
                }
            }
            else if (attack == SharkAttack.chargeAt) {
                if (!charging && wTimer > 0) {
                    wTimer--;
                }
            }
            else if (attack == SharkAttack.spawnEnemies) {
                if(spawnTimer > 0) {
                    spawnTimer--;
                }
            }
            
            // Also lowered during attacks, but EndAttack overwrites it.
            if(timer > 0) {
                timer--;
            }
            bTimer = bTime;
        }
    }

    //get hurt
    public override void Damage(float damage) {
        base.Damage(damage);
        // Health bands as fractions of maxHealth. With maxHealth 1000, health 700 gives 0, 500
        // gives 1, 300 gives 2 and 200 gives 3.
        if(health >= maxHealth * 0.675f) {
            affect = 0;
        }
        else{
            if(health >= maxHealth * 0.375f) {
                affect = 1;
            }
            else{
                if(health >= maxHealth * 0.25f) { //5/20
                    affect = 2;
                }
                else{
                    affect = 3;
                }
            }
        }
    }

    void ChangeAttack() {
        if (attacking)
            return;
        // Draws an integer from 0 to 4: 0 picks the laser, 1 the spawner, and 2 to 4 a charge, so
        // charges come three times in five.
        var rnd = Random.Range(0, 5);
        attackNumber = rnd;
        switch (attackNumber) {
            case 0: { //follow the lazer
                    attack = SharkAttack.followLazer;
                    aimDir = body.forward;
                    shooting = false;
                    finishedShooting = false;
                    // Here wTimer counts beats before the first shot.
                    wTimer = waitTillShoot;
                    sharkAni.Play("shoot");
                    dir = BossFight.instance.player.transform.position - body.position;
                    break;
                }
            case 1: { //spawn enemies
                    attack = SharkAttack.spawnEnemies;
                    sharkAni.Play("shoot");
                    spawnTimer = spawnTime;
                    // The spawner keeps running until EndAttack switches it off.
                    enemySpawner.spawn = true;
                    break;
                }
            default: {
                    attack = SharkAttack.chargeAt;
                    charging = false;
                    // The first charge waits the full waitTillCharge beats, and charged starts
                    // from zero.
                    wTimer = waitTillCharge;
                    charged = 0;
                    break;
                }
        }
        attacking = true;
    }

    public void EndFollowLazer() {
        var dir = BossFight.instance.player.transform.position - body.position;
        var rot = Quaternion.LookRotation(dir, Vector3.up);
        body.rotation = rot;
        sharkAni.Play("shutmouth");
        EndAttack(true);
    }
    /// <summary>
    /// Switches off the spawner and the charge animation whatever the attack was. It then sets the
    /// idle wait: half of waitTime after the laser or a charge, the full waitTime after spawning.
    /// </summary>
    void EndAttack(bool half) {
        enemySpawner.spawn = false;
        sharkAni.SetBool("charging", false);
        
        timer = half ? waitTime / 2 : waitTime;
        attacking = false;
    }

    //apply affects
    float time() {
        // Scaled clock: deltaTime divided by 0.75 to the power affect. Affect 1 runs about 1.33
        // times faster, and affect 3 about 2.37 times.
        return Time.deltaTime/Mathf.Pow(0.75f, affect);
    }

    //change variables based on Difficulty
    void UpdateRates() { //by difficulty what will the rate be
        // Without an InfoController the inspector values stay. Higher difficulty raises speeds,
        // charge counts and shoot time and shortens waits; e.g. difficulty 2 gives three charges
        // at 30 units per second, each after 5 beats of aiming.
        if(InfoController.instance) {
            // Both ranges are filled in the switch and assigned to the spawn-attack fields after
            // it.
            Range enemyWaitTime = new Range(0, 0);
            Range enemySpawnWaitTime = new Range(0, 0);
            switch (InfoController.instance.difficulty) {
                case 0: {
                        lives = 5;
                        maxHealth = 1000;
                        spawnWaitTime = 0.625f;
                        maxEnemies = 8;
                        enemyWaitTime.min = 30; enemyWaitTime.max = 50;
                        enemySpawnWaitTime.min = 5; enemySpawnWaitTime.max = 8;
                        chargeSpeed = 20f;
                        chargeTimes = 1;
                        changePosSpeed = 2.5f;
                        waitTillCharge = 10;
                        waitTillShoot = 10;
                        shootTime = 20;
                        aimWhileShootingSpeed = 2f;
                        waitTillMouthShut = 15;
                        break;
                    }
                case 1: {
                        lives = 5;
                        maxHealth = 1200;
                        spawnWaitTime = 0.5f;
                        maxEnemies = 8;
                        enemyWaitTime.min = 25; enemyWaitTime.max = 45;
                        enemySpawnWaitTime.min = 4; enemySpawnWaitTime.max = 8;
                        chargeSpeed = 25f;
                        chargeTimes = 2;
                        changePosSpeed = 3f;
                        waitTillCharge = 8;
                        waitTillShoot = 8;
                        shootTime = 20;
                        aimWhileShootingSpeed = 3f;
                        waitTillMouthShut = 15;
                        break;
                    }
                case 2: {
                        lives = 3;
                        maxHealth = 1500;
                        spawnWaitTime = 0.375f;
                        maxEnemies = 12;
                        enemyWaitTime.min = 25; enemyWaitTime.max = 35;
                        enemySpawnWaitTime.min = 3; enemySpawnWaitTime.max = 6;
                        chargeSpeed = 30f;
                        chargeTimes = 3;
                        changePosSpeed = 3.75f;
                        waitTillCharge = 5;
                        waitTillShoot = 5;
                        shootTime = 25;
                        aimWhileShootingSpeed = 4f;
                        waitTillMouthShut = 15;
                        break;
                    }
                case 3: {
                        lives = 1;
                        maxHealth = 1500;
                        spawnWaitTime = 0.325f;
                        maxEnemies = 12;
                        enemyWaitTime.min = 20; enemyWaitTime.max = 30;
                        enemySpawnWaitTime.min = 2; enemySpawnWaitTime.max = 5;
                        chargeSpeed = 35f;
                        chargeTimes = 4;
                        changePosSpeed = 5f;
                        waitTillCharge = 5;
                        waitTillShoot = 3;
                        shootTime = 30;
                        aimWhileShootingSpeed = 5f;
                        waitTillMouthShut = 10;
                        break;
                    }
            }
            beatTillEnemyAttack = enemyWaitTime;
            beatTillEnemySpawn = enemySpawnWaitTime;
        }
    }
}
