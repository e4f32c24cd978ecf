/*
 * Drives a grey smoke puff: it starts at a tenth of unit scale and grows, faces the main camera
 * with a fixed random spin, and fades to transparent. It is destroyed after 3 seconds, or 1.5 on
 * Android.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class PuffScript : MonoBehaviour {

	public float pTimer = 3;
	public float pMaxTime = 3;
	
	private float pRanRot;
	private GameObject pCam;
	
	// Use this for initialization
	void Start () {
		pCam = GameObject.Find("Main Camera");
		transform.localScale = (new Vector3(1,1,1))*0.1f;
		pRanRot = Random.Range(0,360);
		
		if (titleMenuScript.gAndroid) {
			pTimer = pMaxTime = 1.5f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		float pFrame = Time.deltaTime;
		
		pTimer -= pFrame;
		
		if (pTimer <= 0 ){
			Die();
		} else {
			
			// Alpha is the remaining share of life; with 1.5 s total and 0.75 s left it is 0.5.
			Color pNewCol = new Color(0.5f,0.5f,0.5f,( pTimer / pMaxTime ));
			
			renderer.material.SetColor("_Color",pNewCol);
			
			transform.rotation = pCam.transform.rotation;
			// Copying the camera rotation, tipping it -90 on x, then spinning by a random angle
			// keeps the puff facing the viewer while puffs still differ.
			transform.Rotate(-90,0,0);
			transform.Rotate( new Vector3(0,pRanRot,0), Space.Self );
			
			Vector3 pScale = transform.localScale;
			// Grows by 0.6 units of scale per second.
			float pTrans = pFrame*0.6f;
			pScale = pScale + new Vector3(pTrans,pTrans,pTrans);
			transform.localScale = pScale;
		}
	}
	
	void Die(){
		Destroy( renderer.material );
		Destroy( gameObject );
	}
}
