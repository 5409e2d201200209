/*
 * Swings two doors open when the player hits the cabinet, holds them open 1.5 seconds, then swings
 * them shut, with each swing taking about 0.8 seconds. The left door turns +90 and then −90 about
 * world y, and the right door does the reverse. Each door runs its own chain of open then close
 * coroutines, and the chain ends by clearing that door's handle. The shelf sound plays only on the
 * right door's open and close.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;

public class GarageCabinet : MonoBehaviour
{
    [SerializeField]
    private Transform dorLeft;
    [SerializeField]
    private Transform dorRight;

    private Coroutine coroutineRight;
    private Coroutine coroutineLeft;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if(coroutineRight == null)
            {
                // Only coroutineRight is tested. Both chains start together and use the same
                // durations and pauses.
                coroutineLeft = StartCoroutine(OpenLeftDor(Vector3.up * 90, 0.8f));
                coroutineRight = StartCoroutine(OpenRightDor(Vector3.up * -90, 0.8f));
            }
        }
    }

    private IEnumerator OpenRightDor(Vector3 byAngles, float inTime)
    {
        SFX.Shelf_2();

        var fromAngle = dorRight.rotation;
        // The target is relative to the door's current world angles. For example, a door at y 0
        // with +90 targets 90, and the close with −90 brings it back to 0.
        var toAngle = Quaternion.Euler(dorRight.eulerAngles + byAngles);

        // t stops below 1, so the door is set to exactly toAngle after the loop.
        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            dorRight.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            // t advances by frame time over inTime. At 60 fps with 0.8 seconds, t grows by about
            // 0.021 per frame, so the swing takes about 48 frames.
            yield return new WaitForEndOfFrame();
        }
        dorRight.rotation = toAngle;

        yield return new WaitForSeconds(1.5f);
        // The close coroutine replaces the handle, so coroutineRight stays non-null through the
        // pause and the close.
        coroutineRight = StartCoroutine(CloseRightDor(Vector3.up * 90, 0.8f));

    }


    private IEnumerator CloseRightDor(Vector3 byAngles, float inTime)
    {
        SFX.Shelf_2();

        var fromAngle = dorRight.rotation;
        var toAngle = Quaternion.Euler(dorRight.eulerAngles + byAngles);

        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            dorRight.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            yield return new WaitForEndOfFrame();
        }
        dorRight.rotation = toAngle;
        // Clearing the handle lets the next player hit open the doors again.
        coroutineRight = null;

    }

    private IEnumerator OpenLeftDor(Vector3 byAngles, float inTime)
    {
        var fromAngle = dorLeft.rotation;
        var toAngle = Quaternion.Euler(dorLeft.eulerAngles + byAngles);

        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            dorLeft.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            yield return new WaitForEndOfFrame();
        }
        dorLeft.rotation = toAngle;

        yield return new WaitForSeconds(1.5f);
        coroutineLeft = StartCoroutine(CloseLeftDor(Vector3.up * -90, 0.8f));

    }


    private IEnumerator CloseLeftDor(Vector3 byAngles, float inTime)
    {
        var fromAngle = dorLeft.rotation;
        var toAngle = Quaternion.Euler(dorLeft.eulerAngles + byAngles);

        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            dorLeft.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            yield return new WaitForEndOfFrame();
        }
        dorLeft.rotation = toAngle;
        // The left handle is cleared here, but hits never check it.
        coroutineLeft = null;

    }

    private void OnDisable()
    {
        // Disabling stops both swings; the right door's coroutine is the one a hit checks.
        coroutineRight = null;
    }
}
