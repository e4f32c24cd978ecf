/*
 * Rocket that flies in a straight line without physics along its starting forward at 100 units per
 * second, leaving a smoke puff about every 0.05 s. On any trigger contact, or after 5 seconds,
 * Bang spawns an explosion credited to the shooter's ID, adds an extra effect off Android, and
 * destroys the rocket.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class RPGScript : MonoBehaviour {
	
	public GameObject pExPrefab;
	public GameObject pRocketSmokePrefab;
	public GameObject pBoomProjectPrefab;
	
	public int pID;
	
	private Vector3 pSpeed = new Vector3(0,0,0);
	
	private float pTimer = 5;
	private float pPuffTimer = 0.01f;

	
	public static void newRPG( Vector3 nPos, Vector3 nRot, int nID ) {
		GameObject pBomby = Resources.Load("prefabs/RPGPrefab") as GameObject;
		GameObject pPlayBall = Instantiate( pBomby, nPos, Quaternion.Euler( nRot ) ) as GameObject;
		RPGScript pRPGS = pPlayBall.GetComponent( "RPGScript" ) as RPGScript;
			pRPGS.pID = nID;
	}
	
	
	// Use this for initialization
	void Start () {
		// Speed is fixed at Start, so later rotation does not steer the rocket.
		pSpeed = transform.forward*100;
	}
	
	// Update is called once per frame
	void Update () {
		
		float pFrame = Time.deltaTime;
		
		pTimer -= pFrame;
		pPuffTimer += pFrame;
		
		transform.position += pSpeed*pFrame;
		
		// The timer resets to 0 instead of subtracting 0.05, so a long frame still adds only one
		// puff; a 0.2 s frame yields one, not four.
		if (pPuffTimer > 0.05f) {
			pPuffTimer = 0;
			Instantiate( pRocketSmokePrefab, transform.position, transform.rotation );
		}
		
		if (pTimer <= 0 ) {
			Bang();
		}
		
	}
	
	void OnTriggerEnter( Collider ncol ){
		Bang();
	}
	
	void Bang(){
		
		GameObject pExy = Instantiate( pExPrefab , transform.position, transform.rotation ) as GameObject;
			NewExplosionScript pScripty = pExy.GetComponent( "NewExplosionScript") as NewExplosionScript;
			pScripty.pID = pID;
		
		if (!titleMenuScript.gAndroid ) {
			// Spawned 7 units behind the rocket along its facing.
			Instantiate( pBoomProjectPrefab, transform.position-(transform.forward*7), transform.rotation );
		}
		
		Destroy ( gameObject );
	}
}
