/*
 * Runs a one-shot door cycle when the Player bumps the door. OpenDor toggles the water object,
 * swings the door -90 degrees about Y over 0.8 seconds, waits 1.5 seconds, then chains into
 * ClosedDor, which swings the door back and toggles the water again. The coroutine field holds
 * whichever stage is running, so it stays non-null for the whole cycle and blocks new starts until
 * ClosedDor clears it.
 */
using System.Collections;
using UnityEngine;

public class BathroomDor : MonoBehaviour
{
    [SerializeField] private Transform dor;
    [SerializeField] private GameObject water;

    private Coroutine coroutine;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player") && coroutine == null)
        {
            coroutine = StartCoroutine(OpenDor(Vector3.up * -90f, 0.8f));
        }
    }

    IEnumerator OpenDor(Vector3 byAngles, float inTime)
    {
        SFX.Shelf_2();

        // The water is flipped here and flipped again in ClosedDor, so it is back in its starting
        // state after a full cycle. The water sound plays only when the water is switched on.
        if (water.activeSelf)
        {
            water.SetActive(false);
        }
        else
        {
            SFX.Water();
            water.SetActive(true);
        }
        
        Quaternion fromAngle = dor.rotation;
        Quaternion toAngle = Quaternion.Euler(dor.eulerAngles + byAngles);
        // Step size is frame time over duration: at 0.8 seconds and 60 fps, t grows by about 0.021
        // per frame. The loop stops before t reaches 1, so the door is set to toAngle after it.
        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            dor.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            yield return new WaitForEndOfFrame();
        }
        dor.rotation = toAngle;

        yield return new WaitForSeconds(1.5f);
        coroutine = StartCoroutine(ClosedDor(Vector3.up * 90f, 0.8f));
    }

    IEnumerator ClosedDor(Vector3 byAngles, float inTime)
    {
        SFX.Shelf_2();
        
        Quaternion fromAngle = dor.rotation;
        Quaternion toAngle = Quaternion.Euler(dor.eulerAngles + byAngles);
        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            dor.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            yield return new WaitForEndOfFrame();
        }
        dor.rotation = toAngle;

        if (water.activeSelf)
        {
            water.SetActive(false);
        }
        else
        {
            water.SetActive(true);
        }

        coroutine = null;
    }

    private void OnDisable()
    {
        // Clearing the handle lets the next Player contact start a fresh cycle.
        coroutine = null;
    }
}
