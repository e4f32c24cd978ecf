/*
 * Spawned weapon pickups that spin in place and vanish after 60 seconds, or hand their weapon
 * index to goodyScript.gGoody.ScavengeGuns and vanish once goodyScript.IsCloser(position, 5)
 * returns true. ResetPickUps must run before NewPickUp, which clones the loaded prefab, sets its
 * index and applies the matching mesh and material from pMeshList and pMaterialList.
 */
using UnityEngine;

public class pickUpScript : MonoBehaviour {

	public static GameObject gPickUpResource;
	private int pWeapon;	
	
	private float pTimer = 60;
		
	public Mesh[] pMeshList;
	public Material[] pMaterialList;
	
	public static void ResetPickUps(){
			
		gPickUpResource = Resources.Load("Prefabs/PickUpPrefab") as GameObject;	
	}

	public static pickUpScript NewPickUp(Vector3 nPos, int nGun){
		GameObject vClone = Instantiate(gPickUpResource, nPos, Quaternion.Euler(new Vector3(-90,0,0))) as GameObject;
		pickUpScript vScript = vClone.GetComponent("pickUpScript") as pickUpScript;
		vScript.pWeapon = nGun;
		vScript.HeaveHo();
		return vScript;
	}

	
	void HeaveHo(){
		MeshFilter vMesh = gameObject.GetComponent("MeshFilter") as MeshFilter;
		vMesh.mesh = pMeshList[pWeapon];
		renderer.material = pMaterialList[pWeapon];
	}
	
	// Update is called once per frame
	void Update () {
		
		float vFrame = Time.deltaTime;
		
		transform.Rotate(new Vector3(0,0,90 * vFrame), Space.Self);
		
		pTimer -= vFrame;
		if(pTimer <= 0){
			Die ();
		}
		
		if(goodyScript.IsCloser(transform.position,5)){
			goodyScript.gGoody.ScavengeGuns(pWeapon);
			Die();
		}
	}
	
	void Die(){
		Destroy(gameObject);	
	}
	
}
