/*
 * Keeps a fixed ring of AnimatedParticle objects, built inactive in Start, and hands them out in
 * turn, reactivating each one as it is returned. The array and the sprite collection read by
 * GetSpriteId are static and filled only in Start, so both static methods need that Start to have
 * run.
 */
using UnityEngine;

public class ParticlePool : MonoBehaviour {
	public GameObject animatedParticlePrefab;
	private static AnimatedParticle[] animParticles;
	/// <summary>
	/// Read in Start to size the array and in NewAnimatedParticle to wrap the index.
	/// </summary>
	public static int maxAnimatedParticles = 5;
	private static int currentAnimatedParticle = 0;
	private static tk2dSpriteCollectionData collection;
	
	// Use this for initialization
	void Start () {
		animParticles = new AnimatedParticle[maxAnimatedParticles];
		for(int i = 0; i < maxAnimatedParticles; i++){
			GameObject particle = (GameObject)Instantiate(animatedParticlePrefab,Vector3.zero, Quaternion.identity);
			particle.SetActive(false);
			animParticles[i] = particle.GetComponent<AnimatedParticle>();
		}
		// Taken from the first pooled particle's sprite, so the pool needs at least one entry.
		collection = animParticles[0].sprite.Collection;
	}
	
	public static int GetSpriteId(string spriteName){
		return collection.GetSpriteIdByName(spriteName);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static AnimatedParticle NewAnimatedParticle(){
		AnimatedParticle particle = animParticles[currentAnimatedParticle];
		particle.gameObject.SetActive(true);
		// With 5 slots, the sixth call wraps to index 0 and hands back the first particle again,
		// reactivated.
		currentAnimatedParticle++;
		if(currentAnimatedParticle >= maxAnimatedParticles){
			currentAnimatedParticle = 0;
		}
		return particle;
	}
}
