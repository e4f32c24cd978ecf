/*
 * Sets up a hit mark by the pWeapon name, which must be set before Start. Material, scale and
 * lifetime are looked up in parallel tables, then the alpha fades to zero over that lifetime
 * before the object and its material copy are destroyed; blood also spawns a splat.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class decalScript : MonoBehaviour {
	
	public string pWeapon;
	
	private float pTimer;
	private float pMaxTime;
	
	public GameObject pSplatPrefab;
	
	public Material gDecal;
	public Material gBlood;
	
	// Use this for initialization
	void Start () {
		
		// These four tables are parallel and must stay the same length and order.
		string[] pWCheck = new string[] { "pistol", "spas12", "ak47", "dragunov", "blood" };
		Material[] pWMate = new Material[] { gDecal, gDecal, gDecal, gDecal, gBlood };
		float[] pWSize = new float[] { 0.1f, 0.07f, 0.1f, 0.1f, 0.03f };
		float[] pWTime = new float[] { 5.0f, 5.0f, 5.0f, 5.0f, 0.2f };
		int pFind = 0;
		// Unknown names fall back to index 0, the pistol settings; spas12 gives scale 0.07*0.5 =
		// 0.035 and 5 seconds.
		for (int i = 0; i < pWCheck.Length; i ++ ) {
			if ( pWCheck[i] == pWeapon ) {
				pFind = i;
			}		
		}
		
		renderer.material = pWMate[pFind];
		transform.localScale = (new Vector3(1,1,1))*pWSize[pFind]*0.5f;
		pTimer = pWTime[pFind];
		pMaxTime = pTimer;
		
		if ( pWeapon == "blood" ) {
			Instantiate( pSplatPrefab, transform.position, transform.rotation );
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		
		pTimer -= Time.deltaTime;
		
		if (pTimer <= 0 ){
			die();
		} else {
			
			// Alpha is the remaining share of life; a blood mark fades in 0.2 seconds.
			Color pNewCol = new Color(0.5f,0.5f,0.5f,( pTimer / pMaxTime ));
			
			renderer.material.SetColor("_Color",pNewCol);
			
		}
		
	}
	
	void die(){
		Destroy( renderer.material );
		Destroy( gameObject );
	}
	
}
