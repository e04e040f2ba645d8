using UnityEngine;

public static class Particle
{
	/// <summary>
	/// ParticleManager's destroy burst, a white ring and smoke, as for the player's death.
	/// </summary>
	public static void CreateExplosion(Vector3 position)
	{
		ParticleManager.Die.DestroyEffect(position, Color.white);
	}
}
