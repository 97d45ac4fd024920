/*
 * Vertical laser column that eases its height toward the open space above it. It removes itself
 * once 3 units behind the player on z. On trigger contact it hurts the player once, but only while
 * the player's z is below its own.
 */
using UnityEngine;

public class Lazer : MonoBehaviour {
    [HideInInspector]
    public Transform player;
    float dis;
    bool hurt;

    private void Update() {
        if(transform.position.z < player.position.z - 3) {
            Destroy(gameObject);
        }
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.up, out hit, 7.5f)) {
            dis = Vector3.Distance(transform.position, hit.point);
        }
        else {
            dis = 7.5f;
        }
        // Height eases toward the ray's hit distance, capped at 7.5. At 60 frames per second the
        // factor is about 0.0625 per frame. The x and z scale are forced to 1.
        transform.localScale = new Vector3(1, Mathf.Lerp(transform.localScale.y, dis, Time.deltaTime * 3.75f), 1);
    }
    private void OnTriggerEnter(Collider col) {
        if(col.gameObject.tag == "Player" && !hurt) {
            if(col.gameObject.transform.position.z < transform.position.z) {//if player is behind lazer or being hit by lazer
                BossFight.instance.currentBoss.HurtPlayer();
                hurt = true;
            }
        }
    }
}
