/*
 * Moves a door toward an offset position and rotation when the player comes within gCloseEnough,
 * holds it about three seconds, then eases it back. Each door adds itself to the static gDoors
 * array in Start, and OpenDoor searches that array by GameObject name; ResetDoors must run before
 * any door starts, or gDoors.Length throws.
 */
using UnityEngine;

public class doorScript : MonoBehaviour {
	public int gCloseEnough = 0;
	public Vector3 gOffsetRot = Vector3.zero;
	public Vector3 gOffsetPos = Vector3.zero;
	private Collider gMyCollider;
	public AudioSource gDoorNoise;
	private Vector3 pFinRot = Vector3.zero;
	private Vector3 pFinPos = Vector3.zero;
	
	private Vector3 pStartRot = Vector3.zero;
	private Vector3 pStartPos = Vector3.zero;
	private Vector3 pRot = Vector3.zero;
	
	private string pDoorState;
	private float pDoorTimer;
	private string pName;
	public static doorScript[] gDoors;
	
	// Use this for initialization
	void Start () {
		gMyCollider = gameObject.GetComponentInChildren<Collider>();
		
		pStartPos = transform.position;
		pStartRot = transform.rotation.eulerAngles;
		pRot = pStartRot;
		
		pFinPos = transform.position + gOffsetPos;
		pFinRot = transform.rotation.eulerAngles + gOffsetRot;
		
		pDoorState = "closed";
		pDoorTimer = 0.0f;
		
		// The array grows by one slot for each door that starts.
		doorScript[] vDoors = new doorScript[gDoors.Length+1];
		gDoors.CopyTo(vDoors,0);
		vDoors[vDoors.Length-1] = this;
		gDoors = vDoors;
		
		pName = gameObject.name;
	}
	
	// Update is called once per frame
	void Update () {
		float vFrame = Time.deltaTime;
		
		if(pDoorState == "opening") {
			pDoorTimer += vFrame;
			// The timer is not reset here, so closing lasts until it passes 4, about one second.
			if(pDoorTimer > 3)
				pDoorState = "closing";
				
			// Each frame covers 20% of the remaining gap, so a gap of 10 shrinks to 8, then 6.4.
			transform.position += (pFinPos - transform.position) * 0.2f;
			pRot += (pFinRot - pRot) * 0.2f;
		}
		else if(pDoorState == "closing") {
			pDoorTimer += vFrame;	
			
			transform.position += (pStartPos - transform.position) * 0.2f;
			pRot += (pStartRot - pRot) * 0.2f;
			
			if(pDoorTimer > 4) {
				gMyCollider.isTrigger = false;
				pDoorState = "closed";
			}
			
			// Reopening during closing restarts the timer but plays no sound.
			if(goodyScript.IsCloser(transform.position,gCloseEnough)) {
				gMyCollider.isTrigger = true;
				pDoorTimer = 0;
				pDoorState = "opening";
				usePhoton.SubmitDoor(pName);
			}			
		}
		else {
			if(goodyScript.IsCloser(transform.position,gCloseEnough)) {
				gMyCollider.isTrigger = true;
				gDoorNoise.Play();
				pDoorTimer = 0;
				pDoorState = "opening";
				usePhoton.SubmitDoor(pName);
			}	
		}
		transform.rotation = Quaternion.Euler(pRot);
		
	}
	
	/// <summary>
	/// Opens every door with that name and skips SubmitDoor.
	/// </summary>
	public static void OpenDoor(string vName) {
		for(int i = 0;i<gDoors.Length;i++) {
			doorScript vDoor = gDoors[i];
			if(vDoor.pName == vName) {
				vDoor.pDoorState = "opening";
				vDoor.gMyCollider.isTrigger = true;
				vDoor.gDoorNoise.Play();
				vDoor.pDoorTimer = 0;
			}
		}
	}
	
	public static void ResetDoors() {
		gDoors = new doorScript[0];
	}
}
