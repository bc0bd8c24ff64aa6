using UnityEngine;

[AddComponentMenu("RaldaRex/Game Objects/DebrisSpawner")]
public class DebrisSpawner : CachedMB {
	public Rigidbody[]		debrisLibrary;						// a list of debris items to use (rigidbody components)
	
	// The amount of debris to spawn
	public int 		debrisCount = 5;							// the count
	/// <summary>
	/// Caps and tally are indexed like debrisLibrary; a type with no cap entry is never capped.
	/// </summary>
	public int[]	debrisCaps;									// maximum spawns per debris item, 0 for no cap
	[HideInInspector]
	public int[]	debrisTally;								// what gets spawned
	
	// Values used to set properties of the mandatory rigidbody component	
	public Vector3 	epicentre;
	public float 	explosionForce = 100f;
	public float 	explosionRange = 1f;
	
	// Values used to scatter the debris spawns around the script object's position	
	public float 	scatterRange = 1f;
	public float 	scaleVariance = 0.01f;
	public float 	scaleOffset = 1f;
	
	void Start() {
		// instantiate tally list
		debrisTally = new int[debrisLibrary.Length];
		
		// If there is no debris assigned, destroy the spawner and exit
		if (debrisLibrary.Length < 1) {
			Destroy(gameObject);
			return;
		}
		
		// OK, we're good to spawn debris
		for (float i = 0; i < debrisCount; i++) {
			// The int overload excludes the max, so passing the length lets every library entry
			// be chosen.
			int spawnType = Random.Range(0, debrisLibrary.Length);
			
			// cap it
			if (spawnType < debrisCaps.Length && ((debrisCaps[spawnType] <= debrisTally[spawnType]) && (debrisCaps[spawnType] > 0))) {		// attempted max, repeat with other dude
				spawnType = 0;
			}
			debrisTally[spawnType] ++;
			
			// instantiate it
			Vector3 offSet = new Vector3(Random.Range(-scatterRange, scatterRange), Random.Range(-scatterRange, scatterRange), Random.Range(-scatterRange, scatterRange));
			GameObject obj = Instantiate(debrisLibrary[spawnType].gameObject, transform.position + offSet, Quaternion.identity) as GameObject;
			
			// add variance to scaling
			float scaleAddition = 1f + Random.Range( -scaleVariance, scaleVariance );
			obj.transform.localScale = new Vector3( scaleOffset * scaleAddition, scaleOffset * scaleAddition, scaleOffset * scaleAddition );
			
			// Constrain the gigantism of large debris items
			obj.GetComponent<Rigidbody>().mass *= scaleAddition;
			
			// Blow it up! 
			obj.GetComponent<Rigidbody>().AddExplosionForce(explosionForce, transform.position+ epicentre, explosionRange);
		}
	}			
}
