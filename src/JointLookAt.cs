/*
 * Turns this object every frame so it faces the lookAt transform.
 */
using UnityEngine;

public class JointLookAt : MonoBehaviour {
	
	public Transform lookAt;
	
	void Update(){
		transform.LookAt (lookAt);
	}
}
