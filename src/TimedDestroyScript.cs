/*
 * Counts gLifetime down each frame and destroys the object once it reaches zero or less.
 */
using System.Collections;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;


public class TimedDestroyScript : MonoBehaviour {
	
	public float gLifetime;
	
	// Update is called once per frame
	void Update () {
		float pFrame = Time.deltaTime;
		gLifetime -= pFrame;
		if (gLifetime <= 0) {
			Destroy( gameObject );
		}
	}
}
