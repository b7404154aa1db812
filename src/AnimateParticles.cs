/*
 * Fades a particle system's start color, and the color of every live particle, to a new color over
 * changeColorDuration seconds, one step per frame. The first call fetches the ParticleSystem and
 * allocates a reusable particle buffer. Each call stops any fade still running, so only one
 * coroutine writes particle colors at a time.
 */
using System.Collections;
using UnityEngine;

public class AnimateParticles : MonoBehaviour
{
    private ParticleSystem _particleSystem;

    private ParticleSystem.Particle[] _particles;

    public float changeColorDuration = 1f;

    private IEnumerator _changeParticleColor;

    private bool _isInited;

    public void ChangeParticlesColor(Color color)
    {
        if (!this._isInited)
        {
            this._particleSystem = base.GetComponent<ParticleSystem>();
            // Sized to maxParticles so GetParticles can copy every live particle into it.
            this._particles = new ParticleSystem.Particle[this._particleSystem.maxParticles];
            this._isInited = true;
        }
        if (this._changeParticleColor != null)
        {
            base.StopCoroutine(this._changeParticleColor);
        }
        this._changeParticleColor = this.ChangeColor(color);
        base.StartCoroutine(this._changeParticleColor);
    }

    private IEnumerator ChangeColor(Color color)
    {
        Color currentColor = Color.white;
        // The old start color is captured before being overwritten below, so new particles spawn
        // in the target color while existing ones are lerped from the old one.
        Color startColor = this._particleSystem.startColor;
        float timer = 0f;
        int particlesCount = this._particleSystem.GetParticles(this._particles);
        this._particleSystem.startColor = color;
        while (timer < this.changeColorDuration)
        {
            timer += Time.deltaTime;
            if (timer >= this.changeColorDuration)
            {
                // Clamped so the last frame lands exactly on the target: with duration 1, timer
                // 0.98 plus a 0.05 frame becomes 1, giving t = 1.
                timer = this.changeColorDuration;
            }
            currentColor = Color.Lerp(startColor, color, Mathf.Clamp01(timer / this.changeColorDuration));
            // Re-read every frame because particles are born and die during the fade.
            particlesCount = this._particleSystem.GetParticles(this._particles);
            for (int i = 0; i < particlesCount; i++)
            {
                this._particles[i].startColor = currentColor;
            }
            this._particleSystem.SetParticles(this._particles, particlesCount);
            yield return null;
        }
        // Cleared so the next call has no finished coroutine to stop.
        this._changeParticleColor = null;
    }
}
