/*
 * A beam that widens over 0.2 s, then sphere-casts forward each frame and stretches its z scale
 * toward the hit distance one unit per physics step. Once it is touching the player at full
 * length, it ends the shark boss's lazer, hurts the player and destroys itself. When grow is
 * cleared, it narrows over one second and is then destroyed.
 */
using UnityEngine;

public class FollowLazer : MonoBehaviour
{
    public bool grow;
    float scaleZ;
    float lineWidth;
    LineRenderer line;
    bool hurt;
    // Start is called before the first frame update
    void Start()
    {
        grow = true;
        line = GetComponent<LineRenderer>();
        // scaleZ is still 0 at this point, so the beam starts with no length and only extends once
        // a cast has hit something.
        transform.localScale = new Vector3(1, 1, scaleZ);
    }
    private void FixedUpdate()
    {
        // This is the sign of the remaining gap (+1, -1 or 0), so z moves one unit per physics
        // step, and the clamp keeps it within 0..scaleZ.
        float sz = scaleZ - transform.localScale.z > 0 ? 1 : (scaleZ - transform.localScale.z < 0 ? -1 : 0);
        transform.localScale = new Vector3(1, 1, Mathf.Clamp(transform.localScale.z + sz, 0, scaleZ));
    }
    // Update is called once per frame
    void Update()
    {
        if (grow)
        {
            if (lineWidth < 1)
            {
                lineWidth += Time.deltaTime * 5f;
            }
            else
            {
                lineWidth = 1;
                RaycastHit hit;
                if(!hurt && Physics.SphereCast(transform.position, 0.75f, transform.forward, out hit, Mathf.Infinity))
                {
                    scaleZ = Vector3.Distance(transform.position, hit.point);

                    if (hit.transform.gameObject.tag == "Player")
                    {
                        if (transform.localScale.z >= scaleZ)
                        {
                            BossFight.instance.currentBoss.GetComponent<SharkBoss>().EndFollowLazer();
                            BossFight.instance.currentBoss.HurtPlayer();
                            grow = false;
                            hurt = true;
                            Destroy(gameObject);
                        }
                    }
                }
            }
        }
        else
        {
            if (lineWidth > 0)
            {
                lineWidth -= Time.deltaTime;
            }
            else
            {
                Destroy(gameObject);

            }
        }
        line.widthMultiplier = lineWidth;
    }
}
