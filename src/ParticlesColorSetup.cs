/*
 * A ScriptableObject asset pairs each character type with a particle material and color, and also
 * holds a separate list of friend particle colors.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterParticleColor
{
	public CharacterSelectController.CharacterType characterType;

	public Material particleMaterial;

	public Color particleColor = Color.white;
}
public class ParticlesColorSetup : ScriptableObject
{
	[Header("Characters particles color")]
	public CharacterParticleColor[] characterParticlesColor;

	[Header("Friends partciles color")]
	public FriendParticleColor[] friendParticlesColor;
}
