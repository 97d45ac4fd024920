/*
 * Handles the player's gun. A tap or held shoot input fires single shots. On each beat, BossFight
 * calls Shoot, Release and RegularShooting(true): these add lock-ons while the lock key is held,
 * blast every locked target once it is let go, and fire beat-timed shots while shoot is held.
 * lockedOnTo keeps one LockedObject per target, while visualizers holds the on-screen markers, one
 * per lock added. Each shot is a Shot object that either homes on a target transform or flies to a
 * hit point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shooter : MonoBehaviour
{
    #region Variables
        public LayerMask shotLayers;
        public LayerMask enemyLayer;

        public Transform spawn;
        public Transform lockOnCanvas;
        public GameObject lockOn;
        public GameObject maxObj;
        public GameObject shot;
        public Animator gunAni;
        public List<LockedObject> lockedOnTo;
        private PlayerMovement player;
        private List<GameObject> visualizers;

        /// <summary>
        /// Cap on markers in total, checked against visualizers rather than lockedOnTo.
        /// </summary>
        public int maxLocks = 12;
        /// <summary>
        /// Cap on repeat locks per target. Locking a target already at this count adds nothing.
        /// </summary>
        public int maxLocksPerTarget = 4;
        public float beatFirerate = 0.125f;
        public float shootFirerate = 0.325f;
        public float lockOnWait = 0.075f;
        /// <summary>
        /// The three timers count down in Update and allow firing or locking once they reach zero
        /// or below.
        /// </summary>
        private float shotTimer;
        private float beatShotTimer;
        private float lockTimer;
        private Camera cam;
        private bool inTutorial;
        private Tutorial tut;
    #endregion

    #region Main Functions
        void Start()
        {
            if(FindObjectOfType<Tutorial>()){
            inTutorial = true;
            tut = FindObjectOfType<Tutorial>();
            } else {
            inTutorial = false;
            }
            cam = Camera.main;
            visualizers = new List<GameObject>();
            lockedOnTo = new List<LockedObject>();
            player = FindObjectOfType<PlayerMovement>();
        }
        void Update()
        {
            if(shotTimer > 0)
            {
                shotTimer -= Time.deltaTime;
            }

             if(beatShotTimer > 0)
            {
                beatShotTimer -= Time.deltaTime;
            }

            if(lockTimer > 0)
            {
                lockTimer -= Time.deltaTime;
            }

            // Drops markers whose target has been destroyed.
            if(visualizers.Count > 0)
            {
                for(int i = 0; i < visualizers.Count; i ++)
                {
                    if(visualizers[i] == null)
                    {
                        return;
                    }

                    if(visualizers[i].GetComponent<lockOnVisual>().target == null)
                    {
                        Destroy(visualizers[i]);
                        visualizers.RemoveAt(i);
                    }
                }
            } 

            //Regular Shooting
            RegularShooting(false);
        }
    #endregion

    #region Custom Functions
        /// <summary>
        /// Adds at most one lock per lockOnWait seconds, and only when a ray straight ahead hits an
        /// enemyLayer collider. The timer resets even when maxLocks blocked the lock.
        /// </summary>
        public void Shoot()
        {
            //Lock On
            if(Input.GetKey(KeyController.instance.lockOn) || Input.GetAxisRaw("ControllerLockOn") >=1)
            {
                if(lockTimer <= 0)
                {
                    RaycastHit hit;
                    if(Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity, enemyLayer))
                    {
                        if(visualizers.Count < maxLocks)
                        {
                            LockOn(hit.transform.gameObject);
                        }
                        lockTimer = lockOnWait;
                    }
                }
            }
        }

        /// <summary>
        /// Two paths share one method. With fromBeat false, a fresh key press or a fully pushed
        /// controller trigger fires if shotTimer has run out, and also delays the next beat shot.
        /// With fromBeat true, a held input fires if beatShotTimer has run out. With the defaults,
        /// tapping allows one shot per 0.325 s and beat shots at most one per 0.125 s.
        /// </summary>
        public void RegularShooting(bool fromBeat)
        {
             //Regular Shot
            if(Input.GetKeyDown(KeyController.instance.shoot) || Input.GetAxisRaw("ControllerShoot") >=1)
            {
                if(!fromBeat)
                {
                    if(shotTimer <= 0)
                    {
                        ShootShot();
                        shotTimer = shootFirerate;
                        beatShotTimer = beatFirerate;
                    }
                }
            }

            if(Input.GetKey(KeyController.instance.shoot) || Input.GetAxisRaw("ControllerShoot") >= 1)
            {
                if(fromBeat)
                {
                    if(beatShotTimer <= 0)
                    {
                        ShootShot();
                        beatShotTimer = beatFirerate;
                    }   
                }
            }
        }

        void ShootShot()
        {
            RaycastHit level;
            // The level ray gives the impact point. A shot homes only when the enemy ray hits the
            // same transform, so an enemy behind other shotLayers geometry is not targeted. No
            // shot is fired when the level ray hits nothing.
            if(Physics.Raycast(transform.position, transform.forward, out level, Mathf.Infinity, shotLayers))
            {

                bool targetExists = false;
                GameObject target = null;
                RaycastHit hit;

                if(Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity, enemyLayer))
                {
                    if(level.transform == hit.transform)
                    {
                        targetExists = true;
                        target = hit.transform.gameObject;
                    }
                }

                SingleShot(level.point, targetExists, target);
                SFXController.instance.PlayShotSFX();
                gunAni.Play("gunShoot");
            }
        }

        public void Release()
        {
            // Release fires only once the lock input is let go. Every lock becomes a shot, and
            // both lists start over.
            if(!Input.GetKey(KeyController.instance.lockOn) && !(Input.GetAxisRaw("ControllerLockOn") >= 1))
            {
                if(lockedOnTo.Count > 0)
                {
                    for(int i = 0; i < lockedOnTo.Count; i ++)
                    {
                        Blast(lockedOnTo[i]);
                    }

                    for(int i = 0; i < visualizers.Count; i ++)
                    {
                        Destroy(visualizers[i]);
                    }

                    visualizers = new List<GameObject>();
                    lockedOnTo = new List<LockedObject>();

                    SFXController.instance.PlayShotSFX();
                    gunAni.Play("gunShoot");
                }
            }
        }

        /// <summary>
        /// A first lock on a target makes a marker at scale 0.25. Each repeat lock grows it by
        /// 1.3×, so locks 2, 3 and 4 give about 0.325, 0.423 and 0.549, and the fourth also gets
        /// the max marker.
        /// </summary>
        void LockOn(GameObject hit)
        {
            if(inTutorial && tut.tutorialState == 7)
            {
                tut.satifiedTwo = true;
            }
            bool maxxed = false;
            float scale = 0.25f;
            if(!isLockedOnAlready(hit))
            {
                LockedObject lo = new LockedObject(hit, 1);
                lockedOnTo.Add(lo);
            } else 
            {
                // Reached only after isLockedOnAlready found a match, so findLockedObject's
                // fallback of 0 is not used here.
                LockedObject lo = lockedOnTo[findLockedObject(hit)];
                if(lo.locks < maxLocksPerTarget)
                {
                    lo.locks += 1;
                    scale *= Mathf.Pow(1.3f, lo.locks - 1);
                    if(lo.locks == 4)
                    {
                        maxxed = true;
                    }
                } else 
                {
                    return; // so you can't add a new visualiser, no point
                }  
            }
           

            Vector3 pos = cam.WorldToScreenPoint(hit.transform.position);
            // Converts to coordinates centred on the screen: on a 1920×1080 screen the midpoint
            // (960, 540) becomes (0, 0). lockOnVisual repeats this conversion each frame.
            pos = new Vector3(pos.x - Screen.width/2, pos.y - Screen.height/2, pos.z);
            GameObject newObj = Instantiate(lockOn, lockOnCanvas);
            newObj.GetComponent<RectTransform>().localPosition = pos;
            newObj.GetComponent<lockOnVisual>().target = hit.transform;
            newObj.GetComponent<lockOnVisual>().scale = new Vector3(scale,scale,scale);

            if(maxxed)
            {
                GameObject m = Instantiate(maxObj, newObj.transform);
                m.GetComponent<RectTransform>().localPosition = Vector3.zero;
                m.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                maxxed = false;
            }
            visualizers.Add(newObj);
        }

        /// <summary>
        /// Fires one homing shot per lock. If the target is already destroyed, it prunes dead
        /// markers and fires nothing for that target.
        /// </summary>
        void Blast(LockedObject lo)
        {
            for(int i = 0; i < lo.locks; i ++)
            {
                if(lo.obj == null)
                {
                    for(int x = 0; x < visualizers.Count; x ++)
                    {
                        if(visualizers[x] == null)
                        {
                            return;
                        }

                        if(visualizers[x].GetComponent<lockOnVisual>().target == null)
                        {
                            Destroy(visualizers[x]);
                            visualizers.RemoveAt(x);
                        }
                    }
                    return;
                } 

                GameObject newObj = Instantiate(shot, spawn.position, Quaternion.identity);
                Shot s = newObj.GetComponent<Shot>();
                // Adds a random direction 0.25 off-centre to forward, giving each of several shots
                // on one target a different starting curve.
                s.offset = transform.TransformDirection((Vector3)(Random.insideUnitCircle.normalized * 0.25f) + Vector3.forward);
                s.target = lo.obj.transform;
                s.player = player.transform;
            }
        }

        /// <summary>
        /// Homing shots get a target transform; the rest get the impact point and fly to it.
        /// </summary>
        void SingleShot(Vector3 hit, bool hitEnemy, GameObject enemy)
        {
            GameObject newObj = Instantiate(shot, spawn.position, Quaternion.identity);
            Shot s = newObj.GetComponent<Shot>();
            s.offset = transform.TransformDirection(Vector3.forward);
            s.player = player.transform;
            s.target = null;
            if(hitEnemy && enemy != null)
            {
                s.target = enemy.transform;
            } else {
                s.goTo = hit;
            }
        }

        bool isLockedOnAlready(GameObject go)
        {
            bool exists = false;
             for(int i = 0; i < lockedOnTo.Count; i ++)
            {
                if(lockedOnTo[i].obj == go)
                {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// Returns the last matching index, or 0 when nothing matches.
        /// </summary>
        int findLockedObject(GameObject go)
        {
            int ret = 0;
             for(int i = 0; i < lockedOnTo.Count; i ++)
            {
                if(lockedOnTo[i].obj == go)
                {
                    ret = i;
                }
            }
            return ret;
        }

        #endregion
    }

/// <summary>
/// Pairs a locked target with the number of locks it holds.
/// </summary>
[System.Serializable]
public class LockedObject
{
    public GameObject obj;
    public int locks = 1;

    public LockedObject(GameObject go, int num)
    {
        obj = go;
        locks = num;
    }
}
