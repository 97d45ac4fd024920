using UnityEngine;

/// <summary>
/// Keeps its distance ahead of the player and counts beats down. In its last beats it charges at
/// the player, and when they run out it attacks and is gone. A shot destroys it.
/// </summary>
public class Enemy : MonoBehaviour
{
    public int beatsLeft = 20;
    public float distance = 20f;
    public int chargeBeats = 4;
    public Animator ani;

    Transform player;
    float chargeStep;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, player.position.z + distance);
    }

    /// <summary>
    /// Called on every beat before BeatLowerTime: in the last chargeBeats beats it closes in on
    /// the player.
    /// </summary>
    public void Charge()
    {
        if (beatsLeft > chargeBeats)
        {
            return;
        }
        if (chargeStep == 0)
        {
            chargeStep = distance / Mathf.Max(beatsLeft, 1);
            if (ani)
            {
                ani.SetBool("charging", true);
            }
        }
        distance -= chargeStep;
    }

    public void BeatLowerTime()
    {
        beatsLeft--;
        if (beatsLeft <= 0)
        {
            if (LevelGenerator.instance)
            {
                LevelGenerator.instance.HurtPlayer();
            }
            else if (BossFight.instance)
            {
                BossFight.instance.currentBoss.HurtPlayer();
            }
            Destroy(gameObject);
        }
    }
}
