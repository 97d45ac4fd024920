/*
 * Stores only a public BossButton reference on this GameObject.
 */
using UnityEngine;

public class BossButtonHelper : MonoBehaviour {
    public BossButton button;
}
