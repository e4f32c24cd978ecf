/*
 * Each frame, damps the linear and angular velocity of every Rigidbody under this object, inactive
 * ones included, so a corpse's parts settle.
 */
using System.Collections;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class CorpseScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float lFrame = Time.deltaTime;
		
		Rigidbody[] lRigs = GetComponentsInChildren( typeof( Rigidbody ), true ) as Rigidbody[];
		foreach ( Rigidbody r in lRigs ) {
			Vector3 lVel = r.velocity;
			Vector3 lAng = r.angularVelocity;
			
			// Multiplying by (1 - deltaTime) drains that fraction per frame; at 60 fps each
			// velocity keeps about 98.3%.
			lAng = lAng * ( 1.0f - lFrame );
			lVel = lVel * ( 1.0f - lFrame );
			
			r.velocity = lVel;
			r.angularVelocity = lAng;
		}
	}
}
