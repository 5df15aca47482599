/*
 * Destroys its own GameObject once the attached particle system stops playing.
 */
using UnityEngine;

public class StarParticle : MonoBehaviour {

	private ParticleSystem part;

	void Start () {
		part = GetComponent<ParticleSystem> ();
	}
	
	void Update () {
		if(!part.isPlaying){
			Destroy(gameObject);
		}
	}
}
