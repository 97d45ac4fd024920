/*
 * Passes a fixed damage amount to the linked boss whenever Hurt is called.
 */
using UnityEngine;

public class BossHurters : MonoBehaviour {
	public Boss hurtHim;
	public float damage = 10;

	//Boss hurted
	public void Hurt(){
		hurtHim.Damage (damage);
	}
}
