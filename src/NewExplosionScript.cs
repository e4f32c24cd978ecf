/*
 * Builds an explosion: on Start it spawns fire and smoke particles with random speeds, and on its
 * first Update it hurts and pushes the local player if within pMyProximity and hurts nearby
 * baddies through baddyScript.BoomBaddies. The spawner sets pID right after Instantiate, before
 * Start and Update run, so the damage is credited to that ID. The object stays alive for one
 * second so its light can flash, then destroys itself. Particle settings are copied into each
 * ParticleScript before its Init call.
 */
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class NewExplosionScript : MonoBehaviour {

	public GameObject pFirePrefab;
	public GameObject pSmokePrefab;
	
	public float pFirePush;
	public float pSmokePush;
	
	public float pFireLife;
	public float pSmokeLife;
	
	public float pFireStartSize = 1;
	public float pSmokeStartSize = 1;
	public float pFireGravity;
	public float pSmokeGravity;
	
	public int pFireAmount;
	public int pSmokeAmount;
	public int pMyProximity = 10;
	public int pID;
	
	private float pLifeTime = 1.0f;
	private bool pBanged;
	
	// Use this for initialization
	void Start () {
		
		// On Android the light is destroyed and particle counts drop to a quarter, truncated; 10
		// fire particles become 2.
		if ( titleMenuScript.gAndroid ) {
			Destroy(light);
			pFireAmount =(int)( pFireAmount * 0.25f );
			pSmokeAmount =(int)( pSmokeAmount * 0.25f );
		} else {
			light.enabled = true;
		}
		
		
		
		for( int i = 0; i < pFireAmount; i ++ ){
			Vector3 ranSpeed = new Vector3(CleanRandom(pFirePush),CleanRandom(pFirePush),CleanRandom(pFirePush));
			GameObject pSD = Instantiate( pFirePrefab, transform.position, Quaternion.identity ) as GameObject;
			ParticleScript pSP = pSD.GetComponent("ParticleScript") as ParticleScript;
			pSP.pGravity = pFireGravity;
			pSP.pSpeed = ranSpeed;
			pSP.pLifeTime = pFireLife;
			pSP.pStartSize = pFireStartSize;
			pSP.Init();
		}		
		
		for( int i = 0; i < pSmokeAmount; i ++ ){
			Vector3 ranSpeed = new Vector3(CleanRandom(pSmokePush),CleanRandom(pSmokePush),CleanRandom(pSmokePush));
			GameObject pSD = Instantiate( pSmokePrefab, transform.position, Quaternion.identity ) as GameObject;
			ParticleScript pSP = pSD.GetComponent("ParticleScript") as ParticleScript;
			pSP.pGravity = pSmokeGravity;
			pSP.pSpeed = ranSpeed;
			pSP.pLifeTime = pSmokeLife;
			pSP.pStartSize = pSmokeStartSize;
			pSP.Init();
		}		
	}
	
	private float CleanRandom(float vNum){
		// Returns a value in [-vNum/2, vNum/2], so a push of 4 gives each axis a speed between -2
		// and 2.
		return ( Random.Range(-(vNum/2),(vNum/2)));
	}
	
	// Update is called once per frame
	void Update () {
		// Damage and knockback are applied on the explosion's first frame only.
		if (!pBanged && goodyScript.IsCloser( transform.position, pMyProximity )) {
			
			Vector3 pBoomDir = ( goodyScript.gGoody.pos - transform.position );
			// Damage falls off linearly with distance: with pMyProximity 10 and the player 3 units
			// away, pHurt is (10-3)*2 = 14.
			float pHurt = (pMyProximity-pBoomDir.magnitude)*2;
			
			pBoomDir.Normalize();
			pBoomDir *= 2;
				
			// The push is a length-2 vector away from the blast, plus up to 2 of sideways jitter
			// and 0 to 2 upward.
			Vector3 pBoomPush = pBoomDir + new Vector3(Random.Range(-2.0f,2.0f),Random.Range(0,2.0f),Random.Range(-2.0f,2.0f));
			
			goodyScript.gGoody.Hurt((int)pHurt,pID);
			goodyScript.gGoody.BangRecoil(pBoomPush);
		}
		
		if (!pBanged) {
			baddyScript.BoomBaddies( transform.position, pMyProximity, pID );
		}
		pBanged = true;
		
		pLifeTime -= Time.deltaTime;
		if (pLifeTime < 0) {
			Die();
		} else if (pLifeTime <= 0.8f && !titleMenuScript.gAndroid ) {
			light.enabled = false;
		}
		
	}
	
	void Die(){
		Destroy( gameObject );
	}
	
	
}
