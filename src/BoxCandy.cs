/*
 * Starts the particle emitter on any collision and stops it timeToTurnOn milliseconds later.
 */
using System;
using UniRx;
using UnityEngine;

public class BoxCandy : MonoBehaviour
{
    [SerializeField] int timeToTurnOn = 5000;
    [SerializeField] private ParticleSystem emitter;

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Candy collider....");
        emitter.Play();
        // Each collision schedules its own stop, so hits at 0 s and 3 s still stop the emitter at
        // 5 s.
        Observable.Timer(TimeSpan.FromMilliseconds(timeToTurnOn)).Subscribe(_ =>
        {
            if (null != emitter)
                emitter.Stop();
        });
    }
}
