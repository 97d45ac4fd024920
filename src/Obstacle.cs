using UnityEngine;

/// <summary>
/// An obstacle on the path. Its solid colliders block the player; passing it counts a dodge, and
/// it removes itself once far behind the player.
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
    bool passed;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        if (!passed && player.position.z > transform.position.z + length)
        {
            passed = true;
            if (LevelGenerator.instance)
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
