/*
 * Drives a held weapon's look and sound from one weapon index. Whenever pWeapon changes, Update
 * swaps the body mesh, material, muzzle mesh and firing clip to that index's entries. Fire plays
 * the clip, flips the muzzle child's visibility and starts pTimer, which Update counts down to
 * restore the muzzle's resting state. Index 4 inverts the muzzle logic: at rest its muzzle child
 * is shown, and firing hides it for longer. SortMods resets the muzzle before showing or hiding
 * the whole object. Start looks up the "muzzle" child and the AudioSource once, and later calls
 * use them without checks.
 */
using UnityEngine;

public class gunScript : MonoBehaviour {
	
	public Mesh ppistolmesh;
	public Mesh pspas12mesh;
	public Mesh pak47mesh;
	public Mesh prg6mesh;
	public Mesh prpgmesh;
	public Mesh pdragunovmesh;
	
	public Material ppistolmat;
	public Material pspas12mat;
	public Material pak47mat;
	public Material prg6mat;
	public Material prpgmat;
	public Material pdragunovmat;
	public Material pRPGMat;
	public Material pMuzzMat;
	
	public int pWeapon;
	public int pOldWeapon;	
	
	public Mesh pMFPistol;
	public Mesh pMFSpas12;
	public Mesh pMFAK47;
	public Mesh pMFRG6;
	public Mesh pMFRPG;
	public Mesh pMFDragunov;
	
	public AudioClip pPistolNoise;
	public AudioClip pSpas12Noise;
	public AudioClip pAK47Noise;
	public AudioClip pRG6Noise;
	public AudioClip pRPGNoise;
	public AudioClip pDragunovNoise;
	private AudioSource pAudio;
		
	private Transform pMuzzle;
	private float pTimer;
	
	// Use this for initialization
	void Start () {
		// 1000 matches no weapon index, so the first Update runs the swap branch for the starting
		// weapon 2.
		pOldWeapon = 1000;
		pWeapon = 2;
		pTimer = 0;
		pMuzzle = transform.Find("muzzle");
		pAudio = GetComponent("AudioSource") as AudioSource;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(pOldWeapon != pWeapon){
			pOldWeapon = pWeapon;
			// The arrays are rebuilt on each change and share one slot order, so one index picks a
			// matching mesh, flash mesh, clip and material; a pWeapon outside 0 to 5 makes the
			// lookups below throw.
			Mesh[] pMeshList = new Mesh[6];
			pMeshList[0] = ppistolmesh;
			pMeshList[1] = pspas12mesh;
			pMeshList[2] = pak47mesh;
			pMeshList[3] = prg6mesh;
			pMeshList[4] = prpgmesh;
			pMeshList[5] = pdragunovmesh;
			
			Mesh[] pMFList = new Mesh[6];
			pMFList[0] = pMFPistol;
			pMFList[1] = pMFSpas12;
			pMFList[2] = pMFAK47;
			pMFList[3] = pMFRG6;
			pMFList[4] = pMFRPG;
			pMFList[5] = pMFDragunov;
			
			AudioClip[] pNoiseList = new AudioClip[6];
			pNoiseList[0] = pPistolNoise;
			pNoiseList[1] = pSpas12Noise;
			pNoiseList[2] = pAK47Noise;
			pNoiseList[3] = pRG6Noise;
			pNoiseList[4] = pRPGNoise;
			pNoiseList[5] = pDragunovNoise;
			
			Material[] pMaterialList = new Material[6];
			pMaterialList[0] = ppistolmat;
			pMaterialList[1] = pspas12mat;
			pMaterialList[2] = pak47mat;
			pMaterialList[3] = prg6mat;
			pMaterialList[4] = prpgmat;
			pMaterialList[5] = pdragunovmat;
			
			MeshFilter vMesh = GetComponent("MeshFilter") as MeshFilter;
			vMesh.mesh = pMeshList[pWeapon];
			
			renderer.material = pMaterialList[pWeapon];
			
			MeshFilter vMuzzleMesh = pMuzzle.gameObject.GetComponent("MeshFilter") as MeshFilter;
			vMuzzleMesh.mesh = pMFList[pWeapon];
			
			pAudio.clip = pNoiseList[pWeapon];
			
			// Slot 4 gets its own muzzle material and keeps the muzzle shown at rest; every other
			// slot uses pMuzzMat and hides it until fired.
			if(pWeapon == 4) {
				pMuzzle.gameObject.renderer.material = pRPGMat;
				pMuzzle.gameObject.active = true;	
			} else{
				pMuzzle.gameObject.renderer.material = pMuzzMat;
				pMuzzle.gameObject.active = false;		
			}
		}
		// While the timer runs, it drops by twice the frame time each frame. When it runs out, the
		// muzzle is put back into the weapon's resting state.
		if(pTimer > 0){
			pTimer -= Time.deltaTime;
			if(pTimer > 0){
				pTimer -= Time.deltaTime;
			}
			if(pTimer <= 0){
				if(pWeapon == 4){
					pMuzzle.gameObject.active = true;		
				} else{
					pMuzzle.gameObject.active = false;	
				}
			}
		}
	}
	
	public void Fire(){
		if(pWeapon == 4){
			pMuzzle.gameObject.active = false;		
		} else{
			pMuzzle.gameObject.active = true;	
		}
		pAudio.Play();
		
		// Per-slot flash time in timer units; since Update subtracts twice the frame time, 0.1
		// lasts about 0.05 s and slot 4's 1.3 about 0.65 s.
		float[] pTimeList = new float[6];
		pTimeList[0] = 0.1f;
		pTimeList[1] = 0.1f;
		pTimeList[2] = 0.1f;
		pTimeList[3] = 0.1f;
		pTimeList[4] = 1.3f;
		pTimeList[5] = 0.1f;
		
		pTimer = pTimeList[pWeapon];
	}
	
	/// <summary>
	/// Puts the muzzle at rest before showing or hiding the whole weapon, so a shown weapon starts
	/// with no flash, and a shown RPG with its loaded rocket.
	/// </summary>
	public void SortMods(bool nShow){
		pMuzzle.gameObject.active = nShow && pWeapon == 4;
		gameObject.active = nShow;
	}
}
