/*
 * Probes the space around a CharacterController with short raycasts against collisionLayer and
 * exposes the results as five public flags that PlayerMovement reads. Each frame, UpdateInfo first
 * recomputes ray length and start height from the controller's current radius and height, so the
 * probes follow the capsule when sliding shrinks it. Each check then fires its fan of rays. Start
 * offsets are added to the position in world axes, while ray directions follow the transform.
 */
using UnityEngine;

public class PlayerCollisions : MonoBehaviour
{
    public LayerMask collisionLayer;
    public bool above;
    public bool below;
    public bool front;
    public bool right;
    public bool left;

    CharacterController controller;
    float rayStartHeight;
    float rayDistance;
    float radius;

    public int sideRays = 4;

    // Start is called before the first frame update
    void Start()
    {
        controller = this.GetComponent<CharacterController>();
        UpdateInfo();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateInfo();
        below = checkBelow();
        front = checkFront();
        above = checkAbove();
        right = checkSide(1);
        left = checkSide(-1);
    }

    void UpdateInfo()
    {
        // Rays reach a quarter radius past the capsule edge. For example, height 2 and radius 0.5
        // give a start height of 0.5 and a length of 0.625, so downward rays starting 0.5 below
        // centre end 0.125 below the bottom.
        rayDistance = controller.radius * 1.25f;
        rayStartHeight = (controller.height)/4;
        radius = controller.radius;
    }

    bool checkFront()
    {
        bool hit = false;
        float smallerRadius = radius * 0.5f;

        Vector3[] directions;
        directions = new Vector3[5] {
		    new Vector3(0, 0, 0),
		    new Vector3(radius, 0, 0),
		    new Vector3(smallerRadius, 0, 0),
		    new Vector3(-radius, 0, 0),
		    new Vector3(-smallerRadius, 0, 0)};

        // Rows are spaced so that sideRays gaps cover the middle half of the capsule. With
        // sideRays 4 and start height 0.5, the rows sit at -0.5, -0.25, 0, 0.25 and 0.5, each with
        // five rays across the width.
        float sep = ((rayStartHeight * 2) / sideRays);

        for (float y = -rayStartHeight; y <= rayStartHeight; y += sep)
        {
            for(int i = 0; i<directions.Length; i++)
            {
                Vector3 localStartPos = new Vector3(directions[i].x, y, directions[i].z);

                if (Physics.Raycast(transform.position + localStartPos, transform.forward, rayDistance, collisionLayer))
                {
                    hit = true;
                }
            }
        }

        return hit;
    }

    /// <summary>
    /// dir 1 probes along transform.right and -1 the opposite way; start points are spread along z
    /// instead of x.
    /// </summary>
    bool checkSide(int dir)
    {
        bool hit = false;
        float smallerRadius = radius * 0.5f;

        Vector3[] directions;
        directions = new Vector3[5] {
		    new Vector3(0, 0, 0),
		    new Vector3(0, 0, radius),
		    new Vector3(0, 0, smallerRadius),
		    new Vector3(0, 0, -radius),
		    new Vector3(0, 0, -smallerRadius)};


        float sep = ((rayStartHeight * 2) / sideRays);

        for (float y = -rayStartHeight; y <= rayStartHeight; y += sep)
        {
            for(int i = 0; i<directions.Length; i++)
            {
                Vector3 localStartPos = new Vector3(directions[i].x, y, directions[i].z);

                if (Physics.Raycast(transform.position + localStartPos, transform.right * dir, rayDistance, collisionLayer))
                {
                    hit = true;
                }
            }
        }

        return hit;
    }

    bool checkBelow()
    {
        bool hit = false;
        // Halving cos(45°)·radius puts the four diagonal points on the same radius/2 circle as the
        // axis points, giving a ring of eight rays plus one at the centre under the body.
        float xz = (radius * Mathf.Cos(Mathf.PI/4)) * 0.5f;
        Vector3[] directions;
        directions = new Vector3[9] {
		    new Vector3(0, -rayStartHeight, 0),
		    new Vector3((radius) * 0.5f, -rayStartHeight, 0),
		    new Vector3(-(radius) * 0.5f, -rayStartHeight, 0),
		    new Vector3(xz, -rayStartHeight, xz),
		    new Vector3(-xz, -rayStartHeight, xz),
		    new Vector3(xz, -rayStartHeight, -xz),
		    new Vector3(-xz, -rayStartHeight, -xz),
            new Vector3(0, -rayStartHeight, (radius) * 0.5f),
		    new Vector3(0, -rayStartHeight, -(radius) * 0.5f)};

        for(int i = 0; i<directions.Length; i++)
        {
            if (Physics.Raycast(transform.position + directions[i], -transform.up, rayDistance, collisionLayer))
            {
                // Only hitting rays are drawn in the Scene view.
                Debug.DrawRay(transform.position + directions[i], -transform.up * rayDistance);
                hit = true;
            }
        }

        return hit;
    }

    bool checkAbove()
    {
        bool hit = false;
        // Unlike checkBelow, the ring here uses the full radius.
        float xz = radius * Mathf.Cos(Mathf.PI/4);
        Vector3[] directions;
        directions = new Vector3[9] {
		    new Vector3(0, rayStartHeight, 0),
		    new Vector3(radius, rayStartHeight, 0),
		    new Vector3(-radius, rayStartHeight, 0),
		    new Vector3(xz, rayStartHeight, xz),
		    new Vector3(-xz, rayStartHeight, xz),
		    new Vector3(xz, rayStartHeight, -xz),
		    new Vector3(-xz, rayStartHeight, -xz),
            new Vector3(0, rayStartHeight, radius),
		    new Vector3(0, rayStartHeight, -radius)};

        for(int i = 0; i<directions.Length; i++)
        {
            if (Physics.Raycast(transform.position + directions[i], transform.up, rayDistance, collisionLayer))
            {
                hit = true;
            }
        }

        return hit;
    }
}
