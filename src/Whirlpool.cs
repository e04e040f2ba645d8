/*
 * Registers the "whirlpool" sprite clip under the name "anim" and plays it at start.
 */
using UnityEngine;

public class Whirlpool : MonoBehaviour
{
	public MySpriteAnimation animator;

	void Start ()
	{
		animator.AddAnimationClip("anim", "whirlpool", 4, 0.6f, backSwitch: true);
		animator.PlayAnimation("anim", force: false);
	}
	
	void Update ()
	{
		
	}
}
