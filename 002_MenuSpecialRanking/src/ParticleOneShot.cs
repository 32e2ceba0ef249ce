/*
 * Destroys its own GameObject once its particle effects have finished. With checkChild set, Update
 * walks the whole child hierarchy each frame and destroys only when no ParticleSystem in it is
 * alive; otherwise only the ParticleSystem on this object is checked, and without one the object
 * is never destroyed.
 */
using UnityEngine;

public class ParticleOneShot : MonoBehaviour {
	
	ParticleSystem ps;
	public bool checkChild;
	// Use this for initialization
	void Start () {
		
		ps = gameObject.GetComponent<ParticleSystem>();
		
		
	}
	
	// Update is called once per frame
	void Update () {
		if (checkChild) {
		
			bool isAlive = false;
			traversePtcl (this.gameObject, ref isAlive);
			
			if( isAlive == false )
			{
				Destroy(this.gameObject);
			}
		}
		else if (ps) {
			if (!ps.IsAlive()) {
				Destroy(this.gameObject);
			}
		}
	}
	
	void traversePtcl (GameObject obj, ref bool isAlive)
	{
	
		ParticleSystem psSystem = obj.GetComponent<ParticleSystem>();
		if (psSystem != null)
		{
			isAlive = isAlive || psSystem.IsAlive();
		}
		
		int childCount = obj.transform.childCount;
		for(int i = 0; i < childCount ; i++)
		{
			traversePtcl( obj.transform.GetChild(i).gameObject, ref isAlive );
		}
	}
	
}
