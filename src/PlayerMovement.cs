/*
 * Drives the player's CharacterController in FixedUpdate: forward motion is constant, the
 * horizontal axis steers, and the code switches between ground, air, wall-run and slide states
 * using the flags from PlayerCollisions. xRange sets the side limits and yRange the floor and
 * ceiling, all enforced by clamping the position. Falling onto the floor limit counts as ground
 * through the floating flag. Update only feeds the hand animator, sets tutorial flags and clears
 * wall state on landing. stateVisualizer is tilted to show sliding and wall-running.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour
{
    public Transform stateVisualizer;

    public Range xRange;
    public Range yRange;

    public Animator ani;
    public Animator camAni;

    private int dir = 1;
    
    public bool sliding = false;
    public bool onWall = false;
    
    int jumpTimer;
    PlayerCollisions collisions;
    bool wallJumped;
    bool wallDropped;
    bool floating;

    float tryingToDrop;

    //tutorial things
    bool inTutorial;
    Tutorial tut;

    [HideInInspector]
    public CharacterController controller;

    public float speed = 12.0f;
    public float jumpSpeed = 8.0f;
    public float leapSpeed = 8.0f;
    public float gravity = 20.0f;
    public float wallrunGravity = 1f;

    public float antiBumpFactor = .75f;
    /// <summary>
    /// This is the number of fixed steps jump must be released before the next jump. Start primes
    /// jumpTimer with it so the first press works at once.
    /// </summary>
    public int antiBunnyHopFactor = 1;

    private Vector3 moveDirection = Vector3.zero;

    // Start is called before the first frame update
    
    void Start()
    {
        tryingToDrop = 0;
        if (FindObjectOfType<Tutorial>())
        {
            inTutorial = true;
            tut = FindObjectOfType<Tutorial>();
        }

        else
        {
            inTutorial = false;
        }

        controller = GetComponent<CharacterController>();
        collisions = GetComponent<PlayerCollisions>();
        jumpTimer = antiBunnyHopFactor;
        if (!InfoController.instance.showHand)
        {
            ani.gameObject.SetActive(false);
        }
    }


    // Update is called once per frame
    void Update()
    {
        UpdateAnimators();

        if (inTutorial && onWall)
        {
            if (tut.tutorialState == 3 || tut.tutorialState == 4 || tut.tutorialState == 5)
            {
                tut.satifiedTwo = true;
            }
        }

        // Landing on real ground or on the floor limit ends wall-running and re-arms wall attach
        // and air control.
        if (collisions.below || floating)
        {
            onWall = false;
            wallDropped = false;
            wallJumped = false;
        }
        
        
    }

    void FixedUpdate()
    {
        float dirh = Input.GetAxis("Horizontal");
        float airMove = 1;
        floating = false;
        
        if(moveDirection.y < 0f)
        {
            // Floor limit: the capsule centre may not go below yRange.min plus half its height
            // plus a small gap. Falling past it snaps the player back and treats them as grounded
            // for this step.
            float fly = (yRange.min + (controller.height / 2) + 0.08f);

            if(transform.position.y <= fly)
            {
                transform.position = new Vector3(transform.position.x, fly, transform.position.z);
                moveDirection.y = 0f;
                floating = true;
            }
        }

        if (collisions.below || floating)
        {
            wallDropped = false;
            // The downward component keeps pressure on the ground. After TransformDirection and
            // the speed factor, the default values give a forward speed of 12 and a downward push
            // of 9 per second.
            moveDirection = new Vector3(dirh, -antiBumpFactor, airMove);
            moveDirection = transform.TransformDirection(moveDirection);
            moveDirection *= speed;

            if (KeyController.instance.sliding && !sliding)
            {
                // A slide starts by halving the controller height from 2 to 1; PlayerCollisions
                // picks up the new height on its next Update.
                controller.height = 1f;
                sliding = true;
            }
        }

        else
        {
            if (!wallJumped)
            {
                // After a wall jump, the outward push is kept until the jump starts to fall.
                moveDirection.x = (onWall ? 0 : dirh * speed);
            }

            else
            {
                if (moveDirection.y <= 0f)
                {
                    wallJumped = false;
                }
            }

            moveDirection.z = airMove * speed;
            moveDirection = transform.TransformDirection(moveDirection);

            // A wall is caught only while falling or level and not after a drop. y is zeroed only
            // on the first step of contact, and dir records which side holds the wall.
            if(collisions.right && moveDirection.y <= 0f && !wallDropped)
            {
                if(!onWall)
                {
                    moveDirection.y = 0f;
                    onWall = true;
                    dir = 1;
                }
            }

            else if(collisions.left && moveDirection.y <= 0f && !wallDropped)
            {
                if(!onWall)
                {
                    moveDirection.y = 0f;
                    onWall = true;
                    dir = -1;
                }
            }

            else
            {
                onWall = false;
            }

            if(onWall)
            {
                if((dirh > 0 && dir == -1) || (dirh < 0 && dir == 1))
                {
                    // Holding away from the wall for more than 0.125 s, or pressing slide, lets
                    // go. wallDropped then blocks re-attaching until the player lands.
                    tryingToDrop += Time.deltaTime;
                }

                else
                {
                    tryingToDrop = 0f;
                }
            }

            else
            {
                tryingToDrop = 0f;
            }

            if ((KeyController.instance.sliding && onWall) || tryingToDrop > 0.125f)
            {
                wallDropped = true;
                onWall = false;

                UpdateAnimators();

                if (inTutorial && tut.tutorialState == 5)
                {
                    tut.satifiedOne = true;
                }
            }
        }

        // jumpTimer counts released steps, so holding jump never repeats a jump.
        if (!Input.GetKey(KeyController.instance.jump) && !Input.GetButton("ControllerJump"))
        {
            jumpTimer++;
        }

        else if (jumpTimer >= antiBunnyHopFactor && !sliding)
        {
            if (collisions.below || floating)
            {
                moveDirection.y = jumpSpeed;
                jumpTimer = 0;
            }

            else if(onWall)
            {
                wallJumped = true;
                // A wall jump pushes away from the wall side at -leapSpeed times dir and upward by
                // jumpSpeed.
                moveDirection.x = -leapSpeed * dir;
                moveDirection.y = jumpSpeed;
                jumpTimer = 0;

                if (inTutorial && tut.tutorialState == 4)
                {
                    tut.satifiedOne = true;
                }
            }
        }

        float upTilt = 0;
        float wallTilt = onWall && !collisions.below ? 15 * dir : 0;

        if(sliding)
        {
            upTilt = -15;
            moveDirection.x = 0f;

            // Standing up waits until slide is released and there are 2 units of clear space
            // overhead. The centre is raised by half the slide height before the height returns to
            // 2, keeping the capsule bottom where it was.
            if(!KeyController.instance.sliding && sliding && !Physics.Raycast(transform.position, transform.up, 2f, collisions.collisionLayer))
            {
                transform.position += Vector3.up * (controller.height / 2);
                controller.height = 2f;
                sliding = false;
            }
        }

        if (moveDirection.x > 0)
        {
            // The limits only stop motion toward the edge, so moving back inward is never blocked.
            if(transform.position.x >= xRange.max)
            {
                transform.position = new Vector3(xRange.max, transform.position.y, transform.position.z);
                moveDirection.x = 0f;
            }
        }

        else if (moveDirection.x < 0)
        {
            if (transform.position.x <= xRange.min)
            {
                transform.position = new Vector3(xRange.min, transform.position.y, transform.position.z);
                moveDirection.x = 0f;
            }
        }

        if (moveDirection.y > 0)
        {
            float ceiling = (yRange.max - (controller.height / 2) - 0.08f);

            if(transform.position.y >= ceiling)
            {
                transform.position = new Vector3(transform.position.x, ceiling, transform.position.z);
                moveDirection.y = 0f;
            }
        }

        else if(floating)
        {
            moveDirection.y = 0f;
        }

        // On a wall, steering into it holds height; no input, or steering away, lowers vertical
        // speed by wallrunGravity per second.
        if (onWall && !wallDropped && !wallJumped)
        {
            if (Mathf.Abs(dirh) > 0.02f)
            {
                if (dir == 1 && dirh > 0f)
                {
                    moveDirection.y = 0f;
                }

                else if (dir == -1 && dirh < 0f)
                {
                    moveDirection.y = 0f;
                }

                else
                {
                    moveDirection.y -= wallrunGravity * Time.deltaTime;
                }
            }

            else
            {
                moveDirection.y -= wallrunGravity * Time.deltaTime;
            }
        }

        else
        {
            // Holding slide in the air cancels any rise and doubles gravity for a fast drop.
            float slide = KeyController.instance.sliding ? 2f : 1f;
            if (KeyController.instance.sliding && moveDirection.y > 0f)
            {
                moveDirection.y = 0f;
            }
            moveDirection.y -= gravity * slide * Time.deltaTime;
        }
        controller.Move(moveDirection * Time.deltaTime);

        // The tilts ease toward -15° pitch when sliding and 15·dir° roll on a wall, at a rate of
        // 7.5 per second.
        stateVisualizer.localEulerAngles = new Vector3(Mathf.LerpAngle(stateVisualizer.localEulerAngles.x, upTilt, Time.deltaTime * 7.5f), 0, Mathf.LerpAngle(stateVisualizer.localEulerAngles.z, wallTilt, Time.deltaTime * 7.5f));
        
    }

    void UpdateAnimators()
    {
        ani.SetBool("grounded", collisions.below || floating ? true : false);
        ani.SetBool("sliding", sliding);
    }

    public void ShakeScreen()
    {
        camAni.Play("shakeScreen");
    }
}
