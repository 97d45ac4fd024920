/*
 * Draws a two-point line from this object to a target each frame. While follow is true, the target
 * tracks the player's position; otherwise it keeps the stored x and y and takes the player's
 * current z.
 */
using UnityEngine;

public class AimVisual : MonoBehaviour {
    public Vector3 pos;
    LineRenderer line;
    public bool follow = true;

    private void Start() {
        line = gameObject.GetComponent<LineRenderer>();
    }

    private void Update() {
        line.positionCount = 2;
        if (follow) {
            pos = BossFight.instance.player.transform.position;
            line.SetPosition(0, transform.position);
            line.SetPosition(1, pos);
        }
        else {
            line.SetPosition(0, transform.position);
            line.SetPosition(1, new Vector3(pos.x, pos.y, BossFight.instance.player.transform.position.z));
        }
    }
}
