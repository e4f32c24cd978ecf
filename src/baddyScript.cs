/*
 * Mirrors characters described by network hashtables. Static helpers keep the shared array
 * gBaddies, build instances from data in NewBaddy, and answer lookups by ID, the name list, the
 * crosshair ray and explosion radius. Each instance eases toward the latest received position and
 * rotation, switches between running and idle animation by the remaining gap, aims its head, spine
 * and gun in LateUpdate, and fires queued shots at per-weapon intervals. Die drops a pickup,
 * leaves a corpse posed like the body, and removes the instance from gBaddies.
 */
using System.Collections;
using System.Collections.Generic;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class baddyScript : MonoBehaviour {

	/// <summary>
	/// Set by NewBaddy and used by every instance's OnGUI to place name labels.
	/// </summary>
	public static Camera pCam;
	public GameObject gCorpsePrefab;
	
	private Vector3 pos;
	private Vector3 rot;
	
	private Vector3 tarPos;
	private Vector3 tarRot;
	
	public float pSeeMe;
	
	public string pName;
	public int pID;
	
	private float pCamSteps;
	private float pCamRate = 5.0f;
	
	private Animation pAnim;
	public Transform pHeadBone;
	public Transform pBackBone;
	public Transform pHandBone;
	
	private Transform pGunMod;
	
	private AudioSource pScream;
	
	private gunScript pGunScript;
	
	public int pShots;
	public int pWeapon;
	/// <summary>
	/// Seconds between shots, indexed by pWeapon; an index outside 0..5 throws in DoGuns.
	/// </summary>
	private float[] pWaits = new float[] { 0.25f, 0.5f, 0.1f, 0.5f, 1.0f, 1.0f };
	public float pWaitGun;
	
	/// <summary>
	/// Resized by copying into new arrays, so an old reference keeps the old contents.
	/// </summary>
	public static baddyScript[] gBaddies = new baddyScript[0];
	
	public static void ResetBaddies() {
		gBaddies = new baddyScript[0];
	}
	
	public static void NewBaddy( Hashtable nData ) {
		
		// Data without px is ignored; the other coordinate keys and id are read without checks,
		// and id must be a boxed int for the cast.
		if ( nData.ContainsKey("px") ) {} else {return;}
		
		Vector3 nPos = usePhoton.StringToVector3(""+nData["px"],""+nData["py"],""+nData["pz"] );
		Vector3 nRot = usePhoton.StringToVector3(""+nData["rx"],""+nData["ry"],""+nData["rz"] );
		GameObject pCamObj = GameObject.Find( "Main Camera" );
		pCam = pCamObj.GetComponent( "Camera" ) as Camera;
		
		GameObject pBaddy = Resources.Load("Prefabs/Baddyprefab") as GameObject;
		// Spawned at the origin; HeaveHo places it and calls BoneInit before the first Update,
		// which needs pAnim.
		GameObject pClone = Instantiate( pBaddy, new Vector3( 0,0,0) , Quaternion.identity ) as GameObject;
		baddyScript pBS = pClone.GetComponent( "baddyScript" ) as baddyScript;
		int pID = (int)nData["id"];
		
		pBS.HeaveHo( nPos, nRot, pID );
		
		// Appends by copying: a list of 2 becomes a new array of 3 with the newcomer last.
		baddyScript[] pNewb = new baddyScript[(gBaddies.Length+1)];
		gBaddies.CopyTo(pNewb, 0);
		pNewb[pNewb.Length-1] = pBS;
		gBaddies = pNewb;
		
		pBS.pName = string.Empty;
		if (nData.ContainsKey("name")) {
			pBS.pName = (string)nData["name"];
		}
		
	}
	
	public static void LookAtName() {
		
		if (gBaddies.Length > 0) {
			// A ray from the local camera along its view finds the nearest hit; if that collider
			// is a baddy's, pSeeMe becomes 1 so OnGUI shows its name until that counts down.
			Vector3 pLookFor = goodyScript.gCam.transform.forward;
			Vector3 pFinder = goodyScript.gCam.transform.position;
			
			RaycastHit[] pHitall = Physics.RaycastAll(pFinder,pLookFor);
			if (pHitall.Length > 0 ) {
				float pDist = pHitall[0].distance;
				RaycastHit pHit = pHitall[0];
				for (int j = 0; j < pHitall.Length; j ++ ) {
					// RaycastAll does not return hits sorted by distance, so the nearest is found
					// by scanning.
					if ( pHitall[j].distance < pDist) { pHit = pHitall[j];pDist=pHitall[j].distance;}
				}
				for ( int i = 0; i < gBaddies.Length; i ++ ) {
					baddyScript pBS = gBaddies[i];
					if (pBS != null && pHit.collider == pBS.collider) {
						pBS.pSeeMe = 1;
					}
					
				}
				
			}
			
		}
		
	}
	
	public static baddyScript FindBaddy(int nID){
		baddyScript pBadone = null;
		// The scan never stops early, so with duplicate IDs the last match wins; no match returns
		// null.
		for ( int i = 0; i < gBaddies.Length; i ++ ) {
			baddyScript pBS = gBaddies[i];
			if ( pBS != null && pBS.pID == nID ) {
				pBadone = gBaddies[i];
			}
		}
		return pBadone;
	}
	
	public static string GetBadNames(){
		string pSend = string.Empty;
		for ( int i = 0; i < gBaddies.Length; i ++ ) {
			baddyScript pBS = gBaddies[i];
			if (pBS != null) {
				// Every name, the last included, is followed by ", "; an empty list gives an empty
				// string.
				pSend += pBS.pName +", ";
			}
		}
		return pSend;
	}
	
	public Vector3 GetPos() {
		return pos;
	}
	
	public void HeaveHo( Vector3 nPos, Vector3 nRot, int nID ) {
		tarPos = nPos;
		tarRot = nRot;
		pID = nID;
		
		pos = tarPos;
		rot = tarRot;
		
		transform.position = pos;
		transform.rotation = Quaternion.Euler( rot );
		
		pScream = GetComponent( "AudioSource" ) as AudioSource;
		
		pGunMod = transform.Find("gun");
		pGunScript = pGunMod.GetComponent("gunScript") as gunScript;
		
		goodyScript.SendAboutMe();
		
		WhichGun(0);
		
		BoneInit();
	}
	
	void OnGUI() {
		if (pName != string.Empty && pSeeMe > 0 ) {
			
			float pDelt = Time.deltaTime;
			pSeeMe -= pDelt;
			Vector3 pHead = transform.position + new Vector3(0,1.5f,0);
			// Screen points count y from the bottom while GUI counts from the top, so y is
			// flipped.
			Vector2 pLoc = pCam.WorldToScreenPoint(pHead);
			GUI.Label( new Rect(pLoc.x,Screen.height - pLoc.y,100,20), pName );
		}
	}
	
	void Update () {
		
		float pFrame = Time.deltaTime;
		MoveMe(pFrame);
		DoGuns(pFrame);
		
	}
	
	
	
	void LateUpdate(){
		
		// Runs after animation poses the bones, so these overrides stick: the head takes 60% of
		// the pitch, the spine adds -40% of it about its local y, and the gun follows the hand and
		// pitches by the full amount.
		pHeadBone.rotation = Quaternion.Euler( new Vector3(rot.x*0.6f,rot.y,rot.z)+new Vector3(180,0,90) );
		Vector3 pBRot = pBackBone.localRotation.eulerAngles;
		pBRot += new Vector3( 0,-rot.x*0.4f,0 );
		pBackBone.localRotation = Quaternion.Euler( pBRot );
		
		pGunMod.transform.localRotation = Quaternion.Euler( new Vector3(270,-90,0) );
		pGunMod.transform.position = pHandBone.transform.position;
		pGunMod.Rotate( new Vector3(0,rot.x,0), Space.Self );
		
	}
	
	private void MoveMe(float nFrame) {
		
		// Each frame closes deltaTime*5 of the remaining gap; at 60 fps that is about 8%, so a
		// 10-unit jump shrinks to about 9.17.
		pos = pos + ( ( tarPos - pos )*(nFrame*pCamRate));
		rot = rot + ( ( tarRot - rot )*(nFrame*pCamRate));
		
		float pGap = ( tarPos - pos ).sqrMagnitude;
		// pGap is the squared distance; above 0.1, about 0.32 units, it runs, with playback speed
		// growing with it, so a gap of 5 gives speed 1.
		if ( pGap > 0.1f ) {
			pAnim["running"].speed = pGap*0.2f;
			pAnim.CrossFade("running");
		} else {
			pAnim.CrossFade("idle");
		}
		
		transform.position = pos;
		transform.rotation = Quaternion.Euler( new Vector3(0,rot.y,0) );
	}
	
	public void NewStuff( Hashtable nData ) {
		tarPos = usePhoton.StringToVector3(""+nData["px"],""+nData["py"],""+nData["pz"] );
		tarRot = usePhoton.StringToVector3(""+nData["rx"],""+nData["ry"],""+nData["rz"] );
		
		float pStep = ( ( 1.0f / Time.deltaTime ) / pCamRate );
		
		if ( pCamSteps < 0 ) {
			pCamSteps = pStep - pCamSteps;
		} else {
			pCamSteps = pStep;
		}
	}
	
	private void DoGuns(float nFrame) {
		
		// While the cooldown is running nothing fires; after that, each fire spends shots and
		// restarts the cooldown. Weapon 1 spends 8 per fire, so 16 queued shots give two fires.
		if ( pWaitGun > 0 ) {
			pWaitGun -= nFrame;
		} else if ( pShots > 0 ){
				
			if ( pWeapon == 1 ) { // shotty....
				pShots -= 7;
			}
			
			pShots -= 1;
			
			pWaitGun = pWaits[pWeapon];
			
			pGunScript.Fire();
			
		}
		
	}
	
	public void WhichGun( int nWeapon ) {
		pWeapon = nWeapon;
		pGunScript.pWeapon = pWeapon;
	}
	
	public void Hurt(int nHurt, int nID ) {
		
		// Hits credited to the local player's ID add nHurt to that player's score; the scream is
		// not restarted while it is still playing.
		if ( nID == goodyScript.gGoody.pID ) {
			goodyScript.UpdateScore( nHurt );
		}
		
		if ( !pScream.isPlaying ) {
			pScream.Play();	
		}
	}
	
	public void Die() {
		
		pickUpScript.NewPickUp( transform.position ,pWeapon );
		
		GameObject pCor = Instantiate( gCorpsePrefab, transform.position, transform.rotation ) as GameObject;
		// Poses the corpse like the live body before the body is destroyed.
		CopyTransforms( transform, pCor.transform );
		
		HideBaddy();
		
		Destroy( gameObject );
		
	}
	
	public void CopyTransforms( Transform nSource, Transform nDest ) {
		
		nDest.position = nSource.position;
		nDest.rotation = nSource.rotation;
		
		// Children are matched by name under nSource at each level and recursed into, so the
		// corpse bones must share names; unmatched children keep the prefab pose.
		foreach( Transform pChild in nDest ) {
			Transform pMatch = nSource.Find( pChild.name );
			if ( pMatch != null ) {
				CopyTransforms( pMatch, pChild );
			}
		}
		
	}
	
	public void BoneInit() {
		Transform pgi = transform.Find("Gi");
		pAnim = pgi.GetComponent("Animation") as Animation;
		pAnim.wrapMode = WrapMode.Loop;
		pAnim["running"].layer = 0;
		pAnim["running"].speed = 3.0f;
		
		pAnim["idle"].layer = 0;
		
		
		// shoot runs on layer 1, blending additively over running and idle on layer 0, and holds
		// its last frame.
		AnimationState pShoot = pAnim["shoot"];
		pShoot.layer = 1;
		pShoot.wrapMode = WrapMode.ClampForever;
		pShoot.blendMode = AnimationBlendMode.Additive;
		pShoot.weight = 1.0f;
		
		pShoot = pAnim["notshoot"];
		pShoot.layer = 1;
		
		pAnim["idle"].wrapMode = WrapMode.ClampForever;
		
		// Nothing plays until MoveMe's first CrossFade.
		pAnim.Stop();
	}
	
	
	private void HideBaddy() {
		bool pFound = false;
		if ( gBaddies.Length > 0 ) {
			// Builds a copy one shorter without this instance; if it is absent, the copy is
			// dropped and gBaddies is unchanged, and the pTrack check stops the copy from
			// overflowing.
			baddyScript[] pNewb = new baddyScript[(gBaddies.Length-1)];
			int pTrack = 0;
			for (int i = 0; i < gBaddies.Length; i ++ ) {
				if ( gBaddies[i] != this ) {
					if (pNewb.Length > pTrack) {
						pNewb[pTrack] = gBaddies[i];
					}
					pTrack ++;
				} else {
					pFound = true;
				}
			}
			if (pFound) {
				gBaddies = pNewb;
			}
		}
	}
	
	public static void BoomBaddies( Vector3 nPos, int nDist, int nID ) {
		for (int i = 0; i < gBaddies.Length; i ++ ) {
			baddyScript pBS = gBaddies[i];
			if (pBS != null) {
				// Uses the eased position, not the target; each baddy strictly within nDist takes
				// a flat 1 damage credited to nID.
				float pMag = (pBS.pos-nPos).magnitude;
				if ( pMag < nDist ) {
					pBS.Hurt( 1, nID );
				}
			}
		}
	}
}
