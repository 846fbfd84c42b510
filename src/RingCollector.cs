/*
 * A collider tagged Ring that enters this trigger is marked as arrived, so RingCollect credits it,
 * and it stops sparkling.
 */
using UnityEngine;

public class RingCollector : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter (Collider collision)
	{
		bool ringCollide = collision.gameObject.GetComponent<Collider>().CompareTag("Ring");
		
		if(ringCollide)
		{
			Ring ring = collision.gameObject.GetComponent<Ring>();
			if(!ring.movedToHud)
				collision.gameObject.GetComponent<Ring>().movedToHud = true;

			var gemManager = GemParticleManager.instance;
			if(gemManager)
				gemManager.gemsToSparkle.Remove(ring.transform);
		}
	}
}
