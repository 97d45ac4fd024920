using UnityEngine;

public class HurtTrigger : MonoBehaviour {
	[HideInInspector]
	public bool hurt;
	//player trigger the hurt
	void OnTriggerEnter(Collider col){
		//check if player
		if (col.gameObject.tag == "Player" && !hurt) {
			//call method of boss fight
			BossFight.instance.currentBoss.HurtPlayer ();
			// Only the first player entry hurts; clearing this flag rearms it.
			hurt = true;
		}
	}
}
