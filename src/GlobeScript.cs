using System.Collections;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class GlobeScript : MonoBehaviour {
	
	Transform pTranny;
	
	// Use this for initialization
	void Start () {
		pTranny = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Turns -45 degrees per second about its own Y axis, one full turn every 8 seconds.
		pTranny.Rotate( new Vector3(0,Time.deltaTime*-45.0f,0), Space.Self );
	}
}
