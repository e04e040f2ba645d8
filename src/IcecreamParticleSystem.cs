using UnityEngine;

public class IcecreamParticleSystem : MonoBehaviour {
    public Transform target;
    float distX;

    // Use this for initialization
    void Start()
    {
        this.distX = target.position.x - transform.position.x;

        // Start speed grows with the horizontal gap to the target, so particles travel farther
        // when the target is farther.
        this.GetComponent<ParticleSystem>().startSpeed = distX * 2.225f;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
