/*
 * Keeps a character inside a rectangle on the x/z plane, with pNorth and pEast as the upper z and
 * x bounds and pSouth and pWest as the lower ones. Each frame it moves the CharacterController
 * back by however far it overshoots.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class WorldLimitScript : MonoBehaviour {
	
	public CharacterController pController;
	public float pNorth;
	public float pSouth;
	public float pEast;
	public float pWest;
	
	// Use this for initialization
	void Start () {
		
		
	}
	
	// Update is called once per frame
	void Update () {
		float pNS = transform.position.z - pNorth;
		float pSN = transform.position.z - pSouth;
		float pEW = transform.position.x - pEast;
		float pWE = transform.position.x - pWest;
		// At z 105 with pNorth 100, pNS is 5 and the controller moves -5 in z; x is checked
		// separately.
		if (pNS > 0) {
			pController.Move( new Vector3(0,0,-pNS) );
		} else if (pSN < 0 ) {
			pController.Move( new Vector3(0,0,-pSN) );
		}
		
		if (pEW > 0 ) {
			pController.Move( new Vector3(-pEW,0,0) );
		} else if ( pWE < 0 ) {
			pController.Move( new Vector3(-pWE,0,0) );
		}
	}
}
