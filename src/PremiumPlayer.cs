/*
 * Polls every frame and keeps the particle system playing exactly while the player manager reports
 * StillPlaying, starting or stopping it only on a change.
 */
using UnityEngine;

public class PremiumPlayer : MonoBehaviour
{
    [SerializeField] ParticleSystem particles;
    
    void Update()
    {
        if(PlayerBottleManager.Instance.StillPlaying && !particles.isPlaying)
        {
            particles.Play();
        }
        else if(!PlayerBottleManager.Instance.StillPlaying && particles.isPlaying)
        {
            particles.Stop();
        }
    }
}
