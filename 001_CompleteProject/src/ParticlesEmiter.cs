/*
 * Emits the same number of particles from every listed particle system.
 */
using UnityEngine;

public class ParticlesEmiter : MonoBehaviour {

	public ParticleSystem[] particles;

	public void Emit(int amount)
	{
		foreach (ParticleSystem particle in particles) {
			particle.Emit(amount);
		}

	}
}
