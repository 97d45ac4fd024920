/*
 * Animates one shot as a line that trails a moving head, linePos. Each physics step, the head
 * first curves out to the spawn point plus offset, then moves toward a target transform or the
 * fixed goTo point, while its past positions are replayed into the LineRenderer. On arrival it
 * applies the hit, spawns an explosion, and fades the line out before destroying itself. Shooter
 * sets target, goTo, offset and player before Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shot : MonoBehaviour
{
    #region Variables
        public GameObject explode;
        public Transform target;
        public Transform linePos;
        public Transform player;
        private Vector3 startPos;
        private Vector3 pos;
        public Vector3 offset;
        public Vector3 goTo;
        public float speed = 12f;
        public LineRenderer line;
        private List<Vector3> linePositions = new List<Vector3>();
        private List<Vector3> smooth = new List<Vector3>();
        private float width = 0.5f;
        private bool arrived = false;
        private bool curve = true;
        private float z;
        private float dis;
    #endregion

    #region Main Functions
        void Start()
        {
            startPos = transform.position;
            // Distance along z kept between the shot's origin and the player, so homing shots move
            // along with the player.
            dis = startPos.z - player.position.z;
        }

        void FixedUpdate()
        {
            if(target != null)
            {
                transform.position = new Vector3(startPos.x, startPos.y, player.position.z + dis);
                pos = transform.position;
            } else 
            {
                transform.position = startPos;
                pos = transform.position;
            }
            

            if(!arrived)
            {
                linePositions.Add(linePos.position);

                //shoot up a little 
                if(curve)
                {
                    // t here is deltaTime × 144. With a 0.02 s step that is 2.88, which Slerp
                    // clamps to 1, so the head reaches pos + offset in one step.
                    linePos.position = Vector3.Slerp(linePos.position, pos + offset, Time.deltaTime * Mathf.Pow(speed, 2));
                    if(linePos.position.z >= (pos + offset).z)
                    {
                        curve = false;
                    }
                }
                else if(target != null)
                {
                    // Aims one unit past the target so the lerp does not slow to a crawl near it.
                    // t is 0.24 per step at 0.02 s.
                    linePos.position = Vector3.Lerp(linePos.position, target.position + (target.position - linePos.position).normalized, Time.deltaTime*speed);
                } else 
                {
                    linePos.position = Vector3.Lerp(linePos.position, goTo + (goTo - linePos.position).normalized, Time.deltaTime*speed);
                }

                //straight
                if(target != null)
                {

                    if(linePositions.Count > 1)
                    {
                        line.positionCount = linePositions.Count;
                        for(int i =0 ; i< linePositions.Count; i ++)
                        {
                            // Points are written relative to the current head and shifted forward
                            // by dis.
                            line.SetPosition(i, linePositions[i] - linePos.position + Vector3.forward * dis);
                        }
                    }

                    // A hit within 0.25 units is judged by component: an Enemy is destroyed and
                    // counted, a BossHurters is hurt, and a Rocket or anything on the LockOn layer
                    // is destroyed.
                    if(Vector3.Distance(linePos.position, target.position) <= 0.25f)
                    {
                        //check to see if it is an enemy
                        line.widthMultiplier *= 3;
                        if(target.gameObject.GetComponent<Enemy>())
                        {
                            if(LevelGenerator.instance)
                            {
                                LevelGenerator.instance.AddKillCount();
                            }
                            Destroy(target.gameObject);
                        } else if(target.gameObject.GetComponent<BossHurters>())
                        {
                            target.gameObject.GetComponent<BossHurters>().Hurt();
                        } else if(target.gameObject.GetComponent<Rocket>())
                        {
                            Destroy(target.gameObject);
                        } else if(target.gameObject.layer == LayerMask.NameToLayer("LockOn"))
                        {
                            Destroy(target.gameObject);
                        }

                        if(FindObjectOfType<Tutorial>())
                        {
                            //destroy anyway
                            Destroy(target.gameObject);
                        }
                        
                        GameObject newObj = Instantiate(explode, linePos.position, Quaternion.identity);
                        arrived = true;
                    } 
                } else 
                {
                    //straight
                    if(linePositions.Count > 1)
                    {
                        line.positionCount = linePositions.Count;
                        for(int i =0 ; i< linePositions.Count; i ++)
                        {
                            line.SetPosition(i, linePositions[i] - linePos.position);
                        }
                    }

                    // Non-homing shots arrive once the head passes goTo along z.
                    if(linePos.position.z >= goTo.z)
                    {
                        line.widthMultiplier *= 3;
                        GameObject newObj = Instantiate(explode, linePos.position, Quaternion.identity);
                        arrived = true;
                    } 
                }
                
            } else 
            {
                // The tripled width is clamped back to 1 on the next step, then shrinks by 0.5 per
                // second, so the line takes about 2 s to vanish.
                line.widthMultiplier = Mathf.Clamp(line.widthMultiplier - Time.deltaTime * 0.5f, 0f, 1f);
                if(line.widthMultiplier <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }
    #endregion
}
