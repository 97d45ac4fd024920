/*
 * Flies forward at power units per second and destroys itself on its first trigger contact of any
 * kind.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    public GameObject explosion;
    public float power = 10f;

    private void Update()
    {
        transform.localPosition += transform.forward * power * Time.deltaTime;
    }

    private void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.tag == "Player")
        {
            // Only a player whose z is behind the rocket's is hurt, and the explosion is placed
            // under the rocket's parent at its local position.
            if(col.gameObject.transform.position.z < transform.position.z)
            {
                BossFight.instance.currentBoss.HurtPlayer();
                GameObject obj = Instantiate(explosion, transform.parent);
                obj.transform.localPosition = transform.localPosition;
            }
        }
        Destroy(gameObject);
    }
}
