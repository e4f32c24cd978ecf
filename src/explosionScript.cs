using UnityEngine;

public class explosionScript : MonoBehaviour {
	public int pID;
	public Light pLight;
	private float pTimer = 1;
	private bool pBanged;
	
	// Use this for initialization
	void Start () {
		pLight.enabled = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!pBanged && goodyScript.IsCloser(transform.position,15)) {
			Vector3 vDir = goodyScript.gGoody.pos - transform.position;
			float vPower = 15.0f - vDir.magnitude;
			vDir.Normalize();
			vDir *= 2;
			Vector3 vRecoil = vDir + new Vector3(Random.Range(-2.0f,2.0f),Random.Range(0.0f,2.0f),Random.Range(-2.0f,2.0f));

			// The cast binds before the multiply: at 9 units away power is 6, giving 12 damage.
			goodyScript.gGoody.Hurt((int)vPower * 2,pID);
			goodyScript.gGoody.BangRecoil(vRecoil);
		}
		
		// Damage and knock-back land on the explosion's first frame only.
		if(!pBanged)
			baddyScript.BoomBaddies(transform.position,15,pID);
		pBanged = true;
		
		pTimer -= Time.deltaTime;
		if(pTimer <= 0)
			Die();
		else if(pTimer <= 0.8f)
			pLight.enabled = false;
	}
	
	void Die() {
		Destroy(gameObject);
	}
}
