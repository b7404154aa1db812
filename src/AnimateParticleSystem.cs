using System;
using UnityEngine;

/// <summary>
/// The dialog's particles, coloured for the newcomer from the ParticlesColorSetup asset: a
/// character's entry gives material and colour, a friend's the colour.
/// </summary>
public class AnimateParticleSystem : MonoBehaviour
{
	public ParticlesColorSetup particlesColorSetup;

	private ParticleSystem _particleSystem;
	private ParticleSystem.Particle[] _particles;

	public void UpdateColor(CharacterSelectController.CharacterType characterType)
	{
		CharacterParticleColor setup = Array.Find(particlesColorSetup.characterParticlesColor, c => c.characterType == characterType);
		if (setup == null)
			return;

		Renderer particleRenderer = GetComponent<Renderer>();
		if (setup.particleMaterial != null && particleRenderer != null)
			particleRenderer.material = setup.particleMaterial;
		SetColor(setup.particleColor);
	}

	public void UpdateColor(MyFriendsManager.FriendType friendType)
	{
		FriendParticleColor setup = Array.Find(particlesColorSetup.friendParticlesColor, f => f.friendType == friendType);
		if (setup != null)
			SetColor(setup.particleColor);
	}

	/// <summary>
	/// New particles spawn in the colour, and the live ones take it at once.
	/// </summary>
	private void SetColor(Color color)
	{
		if (_particleSystem == null)
		{
			_particleSystem = GetComponent<ParticleSystem>();
			_particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
		}
		_particleSystem.startColor = color;
		int count = _particleSystem.GetParticles(_particles);
		for (int i = 0; i < count; i++)
			_particles[i].startColor = color;
		_particleSystem.SetParticles(_particles, count);
	}
}
