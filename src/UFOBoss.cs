/*
 * Runs a UFO boss that bobs while idle, then picks one of three attacks at random. In the laser
 * show it drops vertical lasers from two spawn points. In the aimed shot it locks an aim line onto
 * the player over several beats and then fires a beam. In the charge it descends to the player's
 * height and charges along z, sometimes more than once. Update moves the body and drains the
 * scaled-time timers, Beat counts beats for the lock and the next attack, and Attack starts each
 * stage once those counters allow. Difficulty sets the tuning at start, and damage raises affect,
 * which speeds up the scaled clock.
 */
using UnityEngine;

public class UFOBoss : Boss {
    [Header("UFO Variables")]
    public UFOAttack attack;
    public enum UFOAttack { laserShow = 0, laserShot = 1, charge = 2, }
    public LayerMask ground;
    public Transform UFOBody;
    public Transform heightFlux;
    public Transform spinner;
    public float rotateSpeed = 45;
    /// <summary>
    /// Points from which side lasers are cast straight down.
    /// </summary>
    public Transform spawn_One, spawn_Two;
    public GameObject lazer;
    /// <summary>
    /// Damage stage from 0 to 3, set by Damage. Each step divides scaled time by 0.875 once more.
    /// </summary>
    public int affect;
    public int attackNumber;
    /// <summary>
    /// Beats left before the next attack is picked.
    /// </summary>
    int timer;
    /// <summary>
    /// Scaled seconds until the next pair of side lasers may drop.
    /// </summary>
    float shootTimer;
    /// <summary>
    /// Scaled seconds left in the laser show. Attack checks it, so the show ends on the first
    /// Attack call after it runs out.
    /// </summary>
    float lazerTimer;

    [Header("Attacking Variables")]
    public bool attacking = true;
    public int waitTime = 15;

    [Header("Lazer Shot Variables")]
    public GameObject bigLazer;
    public AimVisual aimVisual;
    [Header("Lazer Show Variables")]
    public float lazersTime = 10f;
    public float shootingTime = 0.325f;
    public float lazersChance;
    public bool shootLazersToo;
    public int lockingTime = 20;
    /// <summary>
    /// Beam created by ShootLazer. Once it is gone after firing, Update ends the attack.
    /// </summary>
    public GameObject lazerObj;
    /// <summary>
    /// Beats left in the lock-on; this count also sets how bright the aim line is.
    /// </summary>
    int beatsTillShoot;
    public float shotWait = 0.5f, aimingShootTime = 0.5f;
    /// <summary>
    /// Set once the beam has fired, which stops a second shot in the same attack.
    /// </summary>
    bool shot;
    /// <summary>
    /// True while the aim line is still tracking the player.
    /// </summary>
    bool locking;

    [Header("Charge Variables")]
    public float returnLocalZ;
    public float chargeSpeed = 7.5f;
    public float returnSpeed = 15f;
    public float chargeWait = 1.25f;
    public float chanceToChargeAgain = 0.25f;
    Vector3 startPos;
    /// <summary>
    /// Target y for the pre-charge descent, clamped to the range 1 to 6.
    /// </summary>
    float height;
    /// <summary>
    /// Easing rate toward height, derived from the gap to home y and chargeWait.
    /// </summary>
    float speed;
    bool charging;
    bool returning;

    //beat variables
    float bTimer;
    /// <summary>
    /// Overwritten in Start with the player shooter's beat fire rate.
    /// </summary>
    float bTime = 0.125f;
    //attacking variables
    //Lazer Show (Side lazers, no charge)
    //Lazer Shot (Aim lazer and shot it)
    //Charge (Charge forward)

    float sTimer, cTimer;
    float fluxTimer = 0;

    public override void Start() {
        UpdateRates();
        base.Start();
        beatsTillShoot = lockingTime;
        // The beat gate length comes from the player shooter's beatFirerate.
        bTime = BossFight.instance.playerShooter.beatFirerate;
        // Home position that every attack returns to.
        startPos = UFOBody.localPosition; //store pos as down
        aimVisual.gameObject.SetActive(false);
        fluxTimer = 0;
        bTimer = 0;
        sTimer = 0;
        cTimer = 0;
        // The first attack comes after half the idle wait, e.g. 15 gives 7 by integer division.
        timer = waitTime/2;
        speed = 1;
    }

    public override void Update() {
        base.Update();
        if (bTimer > 0) {
            bTimer -= time();
        }
        // The spinner turns rotateSpeed degrees per scaled second, so it speeds up as affect
        // rises.
        spinner.Rotate(new Vector3(0, 0, rotateSpeed * time()));
        if (attacking) {
            fluxTimer = 0;
            // While attacking, the bob stops and heightFlux eases back to its origin.
            heightFlux.localPosition = Vector3.Lerp(heightFlux.localPosition, Vector3.zero, time());

            // All four attack timers drain on the scaled clock.
            if (shootTimer > 0) shootTimer -= time();
            if (sTimer > 0) sTimer -= time();
            if (cTimer > 0) cTimer -= time();
            if (lazerTimer > 0) lazerTimer -= time();

            if (attack == UFOAttack.laserShot) { //lazer shot attack
                if (aimVisual && locking) {
                    // Brightness is the remaining share of lock beats, e.g. 6 of 12 gives 0.5
                    // grey, fading to black at zero.
                    var colVal = (float)beatsTillShoot / (float)lockingTime;
                    var col = new Color(colVal, colVal, colVal, 1);
                    aimVisual.GetComponent<Renderer>().material.SetColor("_Color", col);
                    aimVisual.GetComponent<Renderer>().material.SetColor("_EmissionColor", col);

                    //beats till shoot
                    if(beatsTillShoot <= 0) {
                        //shooting
                        sTimer = shotWait;
                        // Lock finished: the shotWait countdown starts, the aim point freezes and
                        // locking stops. Attack fires once sTimer runs out.
                        beatsTillShoot = lockingTime;
                        aimVisual.follow = false;
                        locking = false;
                    }
                }
                if(lazerObj != null) {
                    // While the beam exists, its end follows the frozen aim x and y at the
                    // player's current z.
                    lazerObj.GetComponent<BigLazer>().goTo = new Vector3(aimVisual.pos.x, aimVisual.pos.y,
                        BossFight.instance.player.transform.position.z);
                }
                else {
                    // Once a fired beam has removed itself, the aim line hides and the attack ends
                    // with the full wait.
                    if (shot) {
                        aimVisual.gameObject.SetActive(false);
                        EndAttack(false);
                    }
                }
            }
            if(attack == UFOAttack.charge) {
                if (!returning) {
                    if (!charging) {
                        // Before the charge, x and z stay at home while y eases toward height.
                        UFOBody.localPosition = new Vector3(startPos.x,
                            Mathf.Lerp(UFOBody.localPosition.y, height,
                            Time.deltaTime * speed), startPos.z);
                    }
                    else {
                        // A charge moves toward negative local z at chargeSpeed per second.
                        UFOBody.localPosition -= Vector3.forward * chargeSpeed * Time.deltaTime;
                        if (UFOBody.position.z < BossFight.instance.player.transform.position.z - 15f) {
                            // Past the player, it reappears at returnLocalZ at home height and
                            // flies back in, snapping home once within 0.1.
                            UFOBody.localPosition = new Vector3(startPos.x, startPos.y, returnLocalZ);
                            // From here the return branch below takes over until the body is home.
                            returning = true;
                        }
                    }
                }
                else {
                    // While returning, z eases toward home with the factor time() times
                    // chargeSpeed, which Lerp caps at 1; e.g. 30 at 60 frames per second gives 0.5
                    // per frame.
                    UFOBody.localPosition = new Vector3(startPos.x, startPos.y,
                        Mathf.Lerp(UFOBody.localPosition.z, startPos.z, time() * chargeSpeed));
                    // Once home, a roll below chanceToChargeAgain sets up another charge the same
                    // way ChangeAttack does; otherwise the attack ends with the half wait.
                    if(UFOBody.localPosition.z <= startPos.z + 0.1f) {
                        UFOBody.localPosition = startPos;
                        charging = false;
                        var rnd = Random.Range(0f, 1f);
                        if(rnd < chanceToChargeAgain) {
                            attack = UFOAttack.charge;
                            cTimer = chargeWait;
                            height = Mathf.Clamp(BossFight.instance.player.transform.position.y, 1, 6);
                            speed = Mathf.Abs(startPos.y - height) / chargeWait;
                            charging = false;
                            returning = false;
                        }
                        else {
                            EndAttack(true);
                        }
                    }
                }
            }
            else {
                // Every non-charge attack pulls the body back toward home.
                UFOBody.localPosition = Vector3.Lerp(UFOBody.localPosition, startPos, time());
            }
        }
        else {
            if(timer <= 0) {
                ChangeAttack();
            }

            // fluxTimer wraps at 2π, so the ±0.5 unit sine bob repeats about every 6.28 scaled
            // seconds.
            if (fluxTimer < Mathf.PI * 2)
                fluxTimer += time();
            else
                fluxTimer = 0;
            heightFlux.localPosition = new Vector3(0, Mathf.Sin(fluxTimer) * 0.5f, 0);
        }
    }
    public override void Attack() {

        if (attacking) {
            if(attack == UFOAttack.laserShow) {
                // A pair of side lasers drops every shootingTime.
                if(shootTimer <= 0) {
                    SideLazers();
                    shootTimer = shootingTime;
                }
                if(lazerTimer <= 0) {
                    EndAttack(false);
                }
            }
            else if(attack == UFOAttack.laserShot) {
                // During the aimed attack, side lasers may also drop, spaced by aimingShootTime.
                if (shootLazersToo) {
                    if (shootTimer <= 0) {                       
                        SideLazers();
                        shootTimer = aimingShootTime;
                    }
                }
                // Fires only after the lock ends, after shotWait has passed, and only once per
                // attack.
                if (!locking && sTimer <= 0 && !shot) {
                    ShootLazer();
                }
            }
            else if (attack == UFOAttack.charge) {
                // A charge starts only after cTimer runs out, which leaves time for the descent
                // toward height.
                if (!charging) {
                    if(cTimer <= 0) {
                        charging = true;
                        returning = false;
                    }
                }
            }
        }  
    }
    public override void Beat() {
        // Counts a beat only when bTimer has run out. Each counted beat lowers beatsTillShoot
        // during the aimed attack, and lowers the idle timer.
        if (bTimer <= 0) {
            if(attack == UFOAttack.laserShot) {
                if (attacking) {
                    beatsTillShoot -= 1;
                }
            }
            if(timer > 0) {
                timer--;
            }
            bTimer = bTime;
        }
    }

    void ChangeAttack() {
        if (attacking)
            return;
        // Draws an integer from 0 to 3: 0 gives the laser show, 1 the charge, and 2 or 3 the aimed
        // beam, so the beam comes half the time.
        var rnd = UnityEngine.Random.Range(0, 4);
        attackNumber = rnd;
        switch (attackNumber) {
            case 0: { //lazer show
                    attack = UFOAttack.laserShow;
                    lazerTimer = lazersTime;

                    break;
                }
            case 1: { //charge
                attack = UFOAttack.charge;
                cTimer = chargeWait;
                height = Mathf.Clamp(BossFight.instance.player.transform.position.y, 1, 6);
                // E.g. home y 4 and player y 9: height clamps to 6, and speed = 2 / 0.75 ≈ 2.67
                // with chargeWait 0.75.
                speed = Mathf.Abs(startPos.y - height) / chargeWait;
                charging = false;
                returning = false;
                break;
                }
            default: {
                    attack = UFOAttack.laserShot;
                    locking = true;
                    // The aim line is shown and tracks the player, and the lock restarts from
                    // lockingTime beats.
                    aimVisual.gameObject.SetActive(true);
                    aimVisual.follow = true;
                    beatsTillShoot = lockingTime;
                    shot = false;
                    shootLazersToo = false;
                    // Side lasers join the aimed attack with chance lazersChance, which is 0 on
                    // difficulty 0.
                    var rnd2 = Random.Range(0f, 1f);
                    if(rnd2 < lazersChance) {
                        shootLazersToo = true;
                    }
                    break;
                }
        }
        attacking = true;
    }

    void SideLazers() {
        RaycastHit hit;
        // Each spawn point casts straight down against the ground mask only. A point with no
        // ground below it spawns nothing.
        if(Physics.Raycast(spawn_One.position, Vector3.down, out hit, Mathf.Infinity, ground)) {
            SpawnLazer(hit.point, Vector3.Distance(spawn_One.position, hit.point));
        }
        if(Physics.Raycast(spawn_Two.position, Vector3.down, out hit, Mathf.Infinity, ground)) {
            SpawnLazer(hit.point, Vector3.Distance(spawn_Two.position, hit.point));
        }
    }

    /// <summary>
    /// The parameter startPos hides the field of the same name. The y scale is set to the drop
    /// distance, and player is set before the new Lazer's first Update reads it.
    /// </summary>
    void SpawnLazer(Vector3 startPos, float dis) {
        var spawn = Instantiate(lazer, startPos, Quaternion.identity);
        spawn.GetComponent<Lazer>().player = BossFight.instance.player.transform;
        spawn.transform.localScale = new Vector3(1, dis, 1);
    }

    void EndAttack(bool afterCharge) {
        // The idle wait is half of waitTime after a charge and the full waitTime after the laser
        // attacks.
        timer = afterCharge ? waitTime/2 : waitTime;
        attacking = false;
    }

    public void ShootLazer() {
        // The beam is created as a child of the aim visual at its origin, so it starts where the
        // aim line starts. goTo is set here before BigLazer's Start runs its first hit check.
        lazerObj = Instantiate(bigLazer, aimVisual.transform);
        lazerObj.transform.localPosition = Vector3.zero;
        lazerObj.GetComponent<BigLazer>().goTo = new Vector3(aimVisual.pos.x, aimVisual.pos.y,
                        BossFight.instance.player.transform.position.z);
        shot = true;
    }

    //get hurt
    public override void Damage(float damage) {
        base.Damage(damage);
        // Same bands as SharkBoss: with maxHealth 1000, health 700 gives 0, 500 gives 1, 300 gives
        // 2 and 200 gives 3.
        if (health >= maxHealth * 0.675f) {
            affect = 0;
        }
        else {
            if (health >= maxHealth * 0.375f) {
                affect = 1;
            }
            else {
                if (health >= maxHealth * 0.25f) { //5/20
                    affect = 2;
                }
                else {
                    affect = 3;
                }
            }
        }
    }

    void UpdateRates() { //by difficulty what will the rate be
        // Without an InfoController the inspector values stay. Higher difficulty spins and charges
        // faster, locks in fewer beats, waits less and raises the repeat and side-laser chances;
        // e.g. difficulty 3 locks in 8 beats.
        if (InfoController.instance) {
            switch (InfoController.instance.difficulty) {
                case 0: {
                        lives = 5;
                        rotateSpeed = 90f;
                        chargeSpeed = 20;
                        lockingTime = 12;
                        shotWait = 0.625f;
                        aimingShootTime = 0.375f;
                        lazersTime = 10f;
                        lazersChance = 0f;
                        chargeWait = 1f;
                        maxHealth = 625;
                        chanceToChargeAgain = 0.125f;
                        waitTime = 15;
                        break;
                    }
                case 1: {
                        lives = 5;
                        rotateSpeed = 112.5f;
                        chargeSpeed = 25;
                        lockingTime = 12;
                        shotWait = 0.5f;
                        aimingShootTime = 0.325f;
                        lazersTime = 10f;
                        lazersChance = 0.325f;
                        chargeWait = 0.875f;
                        maxHealth = 750;
                        chanceToChargeAgain = 0.25f;
                        waitTime = 12;
                        break;
                    }
                case 2: {
                        lives = 3;
                        rotateSpeed = 135f;
                        chargeSpeed = 30;
                        lockingTime = 10;
                        shotWait = 0.5f;
                        aimingShootTime = 0.25f;
                        lazersTime = 12f;
                        lazersChance = 0.5f;
                        chargeWait = 0.75f;
                        maxHealth = 1000;
                        chanceToChargeAgain = 0.5f;
                        waitTime = 10;
                        break;
                    }
                case 3: {
                        lives = 1;
                        rotateSpeed = 180f;
                        chargeSpeed = 35;
                        lockingTime = 8;
                        shotWait = 0.375f;
                        aimingShootTime = 0.2f;
                        lazersTime = 15f;
                        lazersChance = 0.75f;
                        chargeWait = 0.675f;
                        maxHealth = 1250;
                        chanceToChargeAgain = 0.625f;
                        waitTime = 8;
                        break;
                    }
            }
        }
    }
    float time() {
        // Scaled clock: deltaTime divided by 0.875 to the power affect, so affect 3 runs about
        // 1.49 times faster.
        return Time.deltaTime / Mathf.Pow(0.875f, affect);
    }
}
