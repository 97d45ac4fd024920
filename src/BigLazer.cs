/*
 * Draws a straight beam from this object to goTo that widens to full width, then narrows and
 * destroys itself. It hurts the player at most once, if a sphere cast along the beam hits them
 * while it is still growing.
 */
using UnityEngine;

public class BigLazer : MonoBehaviour {
    public Vector3 goTo;
    LineRenderer line;
    
    float lineWidth;
    bool hurt;
    bool grow = true;

    private void Start() {
        line = GetComponent<LineRenderer>();
        if(!hurt) {
            RaycastHit hit;
            var dir = goTo - transform.position;
            // Sweeps a sphere of radius 0.75 from here toward goTo, reaching one unit past it.
            // Only the first collider hit counts, so anything in front of the player blocks the
            // hit.
            if (Physics.SphereCast(transform.position, 0.75f, dir,out hit, Vector3.Distance(goTo, transform.position)+1)) {
                if(hit.transform.gameObject.tag == "Player") {
                    BossFight.instance.currentBoss.HurtPlayer();
                    hurt = true;
                }
            }
        }
    }

    private void Update() {
        if (grow) {
            // Width grows by 5 per second and reaches 1 in about 0.2 seconds. The hit check
            // repeats only during this growing phase, using the current goTo.
            if (lineWidth < 1) {
                lineWidth += Time.deltaTime * 5;
            }
            else {
                lineWidth = 1;
                grow = false;
            }
            if (!hurt) {
                RaycastHit hit;
                var dir = goTo - transform.position;
                if (Physics.SphereCast(transform.position, 0.75f, dir, out hit, Vector3.Distance(goTo, transform.position)+1)) {
                    if (hit.transform.gameObject.tag == "Player") {
                        BossFight.instance.currentBoss.HurtPlayer();
                        hurt = true;
                    }
                }
            }
        }
        else {
            // Width falls by 1 per second, so the fade takes about one second before the object is
            // destroyed.
            if (lineWidth > 0)
                lineWidth -= Time.deltaTime;
            else
                Destroy(gameObject);
        }
        line.widthMultiplier = lineWidth;
        Set();
    }
    public void Set() {
        line.positionCount = 2;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, goTo);
    }
}
