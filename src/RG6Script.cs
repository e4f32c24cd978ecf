/*
 * Physics projectile: newRG6 loads its prefab from Resources, spawns it at a position and Euler
 * rotation, and stamps it with the thrower's ID. The rigidbody is launched forward at 100 units
 * per second and slowed on each collision. After 2 seconds bang spawns an explosion carrying the
 * same ID and removes the projectile.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class RG6Script : MonoBehaviour {
	
	public GameObject pExPrefab;
	
	public int pID;
	
	private float pTimer = 2.0f;
	
	
	public static void newRG6( Vector3 nPos, Vector3 nRot, int nID ) {
		
		GameObject pBomby = Resources.Load("prefabs/RG6Prefab") as GameObject;
		GameObject pPlayBall = Instantiate( pBomby, nPos, Quaternion.Euler( nRot ) ) as GameObject;
		RG6Script pRGS = pPlayBall.GetComponent( "RG6Script" ) as RG6Script;
			pRGS.pID = nID;
	}
	
	
	// Use this for initialization
	void Start () {
		rigidbody.velocity = (transform.forward) * (100);
	}
	
	// Update is called once per frame
	void Update () {
		
		float pFrame = Time.deltaTime;
		
		pTimer -= pFrame;
		
		if (pTimer <= 0 ) {
			bang();
		}
		
	}
	
	void OnCollisionEnter(){
		Vector3 pCur = rigidbody.velocity;
		// Each collision keeps 70% of velocity: 100 becomes 70, then 49.
		pCur = pCur * 0.7f;
		rigidbody.velocity = pCur;
	}
	
	void bang(){
		GameObject pExy = Instantiate( pExPrefab , transform.position, transform.rotation ) as GameObject;
			NewExplosionScript pScripty = pExy.GetComponent( "NewExplosionScript") as NewExplosionScript;
			pScripty.pID = pID;
		Destroy ( gameObject );
	}
}
