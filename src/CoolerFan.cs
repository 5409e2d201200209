/*
 * Pushes the player's bottle along world +x while it is tracked, with a force that weakens the
 * farther the bottle is past the fan and ends at maxDistance. OnTriggerEnter stores the
 * Player-tagged collider's transform and the nearest Rigidbody on it or its parents. FixedUpdate
 * then adds an impulse each physics step until the bottle passes maxDistance, and at that point
 * tracking is dropped. Enabling plays the wind particles, and disabling stops them along with any
 * sounds on this transform.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CoolerFan : MonoBehaviour
{
    [SerializeField] private float maxDistance = 2f;
    [SerializeField] private float blowPower = 10f;
    [SerializeField] private bool fanSoundEnabled = true;

    private Transform trackingBottle;
    private Rigidbody bodyBottle;

    [SerializeField] private ParticleSystem windBlowParticles;

    void Start()
    {
        if (fanSoundEnabled)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("ventilator", transform);
        }
    }

    void OnEnable()
    {
        if (windBlowParticles != null)
        {
            windBlowParticles.Play();
        }
    }

    void OnDisable()
    {
        // Checked first so that disabling leaves audio alone when no MasterAudio instance exists.
        if (null != MasterAudio.Instance)
        {
            MasterAudio.StopAllSoundsOfTransform(transform);
        }

        if(null != windBlowParticles)
        {
            windBlowParticles.Stop();
        }
    }

    private void FixedUpdate()
    {
        if(trackingBottle != null)
        {
            // With maxDistance 2 and the bottle 0.5 past the fan on x, distanceMod is 1 - 0.25 =
            // 0.75. At 2 past it is 0, and beyond that it goes negative, which drops tracking.
            var distanceMod = 1 - ((trackingBottle.position.x - transform.position.x) / maxDistance);
            if (distanceMod < 0)
            {
                Debug.Log("Lost tracking bottle for power " + distanceMod);
                trackingBottle = null;
                return;
            }
            bodyBottle.AddForce(Vector3.right * blowPower * distanceMod, ForceMode.Impulse);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Enter tro trigger: " + other.name);
        if (other.gameObject.CompareTag("Player"))
        {
            Debug.Log("Fan catched player bottle...");
            trackingBottle = other.transform;
            bodyBottle = trackingBottle.GetComponentInParent<Rigidbody>();
        }
    }
}
