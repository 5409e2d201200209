/*
 * Plays a currency pickup effect: it moves the effect to the source point, shows the floating
 * label, restarts its DOTween animations and emits a burst of coin particles. Each frame, a
 * coroutine pulls the particles toward the target transform.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.ParticleSystemJobs;
using UnityEngine.UI;

public class CurrencyAnimating : MonoBehaviour
{
    [SerializeField]
    private RectTransform thisTransform;

    [SerializeField]
    private ParticleSystem coinsParticles;

    [SerializeField]
    private float particleSpeed;

    [SerializeField]
    private Text flyingGemsLabel;

    [SerializeField]
    private RectTransform targetFrom;

    [SerializeField]
    private RectTransform targetTo;

    /// <summary>
    /// Static buffer shared by all instances; its size of 50 matches the burst emitted below.
    /// </summary>
    static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[50];

    private DOTweenAnimation[] flyingGemsTweeners = new DOTweenAnimation[0];

    private void Awake()
    {
        flyingGemsTweeners = flyingGemsLabel.GetComponents<DOTweenAnimation>();
    }

    public void On()
    {
        thisTransform.position = targetFrom.position;
        flyingGemsLabel.gameObject.SetActive(true);

        foreach (var dOTweenAnimation in flyingGemsTweeners)
        {
            dOTweenAnimation.DORestart(false);
        }

        // Off hides only the label; this coroutine keeps running until the particle system stops
        // playing.
        StartCoroutine(CoroutineOn());
    }

    public void Off()
    {
        flyingGemsLabel.gameObject.SetActive(false);
    }

    private IEnumerator CoroutineOn()
    {
        coinsParticles.Emit(50);

        while (coinsParticles.isPlaying)
        {

            int numParticlesAlive = coinsParticles.GetParticles(particles);

            // Change only the particles that are alive
            for (int i = 0; i < numParticlesAlive; i++)
            {
                ParticleSystem.Particle par = particles[i];

                if (Vector3.Distance(targetTo.position, par.position) > 0.1f) {
                    // Closes a fixed share of the remaining distance each frame; with
                    // particleSpeed 5 at 60 fps that is about 8 percent. Particles within 0.1
                    // units are left in place.
                    par.position = Vector3.Lerp(par.position, targetTo.position, Time.deltaTime * particleSpeed);
                    particles[i] = par;

                }
            }

            // Apply the particle changes to the particle system
            coinsParticles.SetParticles(particles, numParticlesAlive);
            yield return null;
        }
    }
}
