/*
 * Caps live projector objects at five: each one queues itself on Start, and the sixth destroys the
 * oldest and removes it from the front of the queue. ResetProjectors must run first so the list
 * exists.
 */
using UnityEngine;
using System.Collections;

public class projectorScript : MonoBehaviour {

	private static ArrayList gProjectors;	
	
	public static void ResetProjectors(){
		gProjectors = new ArrayList();
	}
	
	void Start(){
		gProjectors.Add(this);
		
		if(gProjectors.Count > 5) {
			projectorScript vScript = gProjectors[0] as projectorScript;
			vScript.Die();			
		}
	}
	
	public void Die(){
		Destroy(gameObject);
		gProjectors.RemoveAt(0);
	}
}
