using UnityEngine;

public class PlayerFollow : MonoBehaviour
{
    Transform player;
    float speed;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        
        speed = LevelGenerator.instance ? LevelGenerator.instance.moveSpeed : player.GetComponent<PlayerMovement>().speed;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Only z follows the player, closing deltaTime*speed of the gap per step. In FixedUpdate
        // that is the fixed step, e.g. 0.02*12 = 24%.
        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, player.position.z, Time.deltaTime * speed));
    }
}
