using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns enemies on the beats around a point ahead of the player while spawning is on: in a run
/// when LevelGenerator.spawnEnemies is set (the fight mode), in a boss fight when spawn is set.
/// </summary>
public class EnemyGenerator : MonoBehaviour
{
    public static EnemyGenerator instance;

    public GameObject enemy;
    public List<GameObject> enemies = new List<GameObject>();
    public bool spawn;
    public int maxEnemies = 12;
    // Seconds at least between two spawns.
    public float waitTime = 0.5f;
    // Beats an enemy waits before it attacks.
    public Range enemyWaitTime = new Range(20f, 40f);
    // Beats between two spawns.
    public Range spawnWait = new Range(0f, 0f);
    public float spawnRadius = 3.75f;
    // How far ahead of the player the enemies keep.
    public float zOffset = 20f;
    public float height = 3f;

    Transform player;
    float timer;
    int beats;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Called on every beat: spawns one enemy once the wait is over, up to maxEnemies alive.
    /// </summary>
    public void Spawn()
    {
        enemies.RemoveAll(e => e == null);
        bool spawning = LevelGenerator.instance ? LevelGenerator.instance.spawnEnemies : spawn;
        if (!spawning)
        {
            return;
        }
        if (beats > 0)
        {
            beats--;
        }
        if (beats > 0 || timer > 0 || enemies.Count >= maxEnemies)
        {
            return;
        }

        // Spread across the path, and a quarter as much up and down.
        Vector2 offset = Random.insideUnitCircle * spawnRadius;
        Vector3 pos = new Vector3(offset.x, height + offset.y * 0.25f, player.position.z + zOffset);
        GameObject e = Instantiate(enemy, pos, Quaternion.identity);
        Enemy en = e.GetComponent<Enemy>();
        en.beatsLeft = Mathf.RoundToInt(Random.Range(enemyWaitTime.min, enemyWaitTime.max));
        en.distance = zOffset;
        enemies.Add(e);

        timer = waitTime;
        beats = Mathf.RoundToInt(Random.Range(spawnWait.min, spawnWait.max));
    }
}
