/*
 * Plays a one-shot reload clip chosen by pWeapon on Start, then destroys its object after one
 * second. pWeapon must be set before Start runs and lie in 0 to 5, in the same slot order as the
 * clip fields.
 */
using UnityEngine;

public class reloadsoundscript : MonoBehaviour {

	public AudioClip pPistolSound;
	public AudioClip pSpas12Sound;
	public AudioClip pAK47Sound;
	public AudioClip pRG6Sound;
	public AudioClip pRPGSound;
	public AudioClip pDragunovSound;
	
	public int pWeapon;
	
	private float pTimer = 1;
	
	// Use this for initialization
	void Start () {
		AudioClip[] pNoiseList = new AudioClip[6];
		pNoiseList[0] = pPistolSound;
		pNoiseList[1] = pSpas12Sound;
		pNoiseList[2] = pAK47Sound;
		pNoiseList[3] = pRG6Sound;
		pNoiseList[4] = pRPGSound;
		pNoiseList[5] = pDragunovSound;	

		AudioSource pAudio = GetComponent("AudioSource") as AudioSource;
		pAudio.clip = pNoiseList[pWeapon];
		pAudio.Play();
	}
	
	// Update is called once per frame
	void Update () {
		pTimer -= Time.deltaTime;
		if(pTimer <= 0){
			die();
		}
	}
	
	void die(){
		Destroy(gameObject);
	}
	
}
