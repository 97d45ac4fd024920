using UnityEngine;

/// <summary>
/// An obstacle on the path. Its solid colliders block the player; passing it without being
/// blocked counts a dodge, and it removes itself once far behind the player.
/// </summary>
public class Obstacle : MonoBehaviour
{
    // The height the line takes over the obstacle: below 1 is a slide.
    public float lineHeight = 1f;
    // A lock-on target on the obstacle, shown on some beats.
    public GameObject target;
    public bool isWallJump;
    // The side it was listed under: -1 left, 0 middle, 1 right.
    public int pos;
    // How far the line holds its x while the obstacle passes.
    public float pauseTime = 6f;
    // Its depth, and how far behind the player it is removed.
    public float length = 1f;
    public float removeDistance = 10f;

    Transform player;
    CharacterController playerBody;
    bool passed;
    bool blocked;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerBody = player.GetComponent<CharacterController>();
    }

    void Update()
    {
        // The player pressed against its front: the player's box, a little ahead, runs into a
        // solid part. A blocked player is pulled past it, which is no dodge.
        Bounds ahead = playerBody.bounds;
        ahead.center += Vector3.forward * 0.05f;
        for (int i = 0; i < transform.childCount && !passed; i++)
        {
            Collider part = transform.GetChild(i).GetComponent<Collider>();
            if (part && !part.isTrigger && part.bounds.Intersects(ahead))
            {
                blocked = true;
            }
        }
        if (!passed && player.position.z > transform.position.z + length)
        {
            passed = true;
            if (LevelGenerator.instance && !blocked)
            {
                LevelGenerator.instance.AddObstacleCount();
            }
        }
        if (player.position.z > transform.position.z + removeDistance)
        {
            Destroy(gameObject);
        }
    }
}
