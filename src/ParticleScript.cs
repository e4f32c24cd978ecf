/*
 * Moves one billboard particle made by NewExplosionScript, which sets speed, gravity, lifetime and
 * start size and then calls Init. Each frame it fades, turns to face the main camera with a fixed
 * random spin, grows, and falls under gravity until its lifetime ends.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class ParticleScript : MonoBehaviour {

	public float pTimer;
	public float pMaxTime;
	
	public float pGravity;
	public float pLifeTime;
	
	public Vector3 pSpeed;
	public float pStartSize = 1;
	
	private float pRanRot;
	private GameObject pCam;
	
	// Use this for initialization
	public void Init () {
		pTimer = pLifeTime;
		pMaxTime = pLifeTime;
		// Init must run before the first Update, which reads pCam and divides by pMaxTime.
		pCam = GameObject.Find("Main Camera");
		transform.localScale = (new Vector3(1,1,1))*pStartSize;
		pRanRot = Random.Range(0,360);
	}
	
	// Update is called once per frame
	void Update () {
		float pFrame = Time.deltaTime;
		
		pTimer -= pFrame;
		
		if (pTimer <= 0 ){
			Die();
		} else {
			
			if (!titleMenuScript.gAndroid) {
				Color pCurCol = renderer.material.GetColor("_Color");
				// Alpha is the remaining share of life; 0.5 s left of 2 s gives 0.5.
				Color pNewCol = new Color(pCurCol.r,pCurCol.g,pCurCol.b,( pTimer / pMaxTime ));
				renderer.material.SetColor("_Color",pNewCol);
			}
			
			transform.rotation = pCam.transform.rotation;
			transform.Rotate(-90,0,0);
			transform.Rotate( new Vector3(0,pRanRot,0), Space.Self );
			
			Vector3 pScale = transform.localScale;
			float pTrans = pFrame*0.6f;
			pScale = pScale + new Vector3(pTrans,pTrans,pTrans);
			transform.localScale = pScale;
			
			Vector3 pPos = transform.position;
			pPos = pPos + ( pSpeed * pFrame);
			// Position uses this frame's speed before gravity lowers it, a simple Euler step.
			pSpeed = pSpeed - new Vector3(0,pGravity*pFrame,0);
			transform.position = pPos;
		}
	}
	
	void Die(){
		// Reading renderer.material gives this object its own material instance, so it is
		// destroyed along with the object.
		Destroy( renderer.material );
		Destroy( gameObject );
	}
}
