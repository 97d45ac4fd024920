/*
 * Component holding one MapButton reference; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapButtonHelper : MonoBehaviour
{
    public MapButton button;
}
