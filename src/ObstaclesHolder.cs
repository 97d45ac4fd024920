using UnityEngine;

/// <summary>
/// Obstacle prefabs by the side of the path they suit: any side, left, right or the middle.
/// </summary>
public class ObstaclesHolder : MonoBehaviour
{
    public GameObject[] allObstacles;
    public GameObject[] leftObstacles;
    public GameObject[] rightObstacles;
    public GameObject[] midObstacles;
}
