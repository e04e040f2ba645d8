using UnityEngine;

/// <summary>
/// Sits on the root of a Theme&lt;n&gt;BG prefab and names its six sprites: backgrounds bg1/bg2,
/// parallax layer p1/p2, clouds c1/c2.
/// </summary>
public class ParallaxHelper : MonoBehaviour
{
	public Transform bg1;
	public Transform bg2;
	public Transform p1;
	public Transform p2;
	public Transform c1;
	public Transform c2;
}
