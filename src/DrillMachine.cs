/*
 * Runs one down-and-up stroke of this object each time the player hits it when no stroke is
 * running. Local y falls from the start height until it drops below finishpos.y, then rises until
 * it passes startPos.y, at 15 units per second each way. The coroutine field blocks a second
 * stroke until MoveUp clears it.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class DrillMachine : MonoBehaviour
{
    private Transform drillHead;
    [SerializeField]
    private Vector3 startPos;
    [SerializeField]
    private Vector3 finishpos;

    private Coroutine coroutine;

    // Start is called before the first frame update
    void Start()
    {
        drillHead = this.gameObject.transform;
        // The serialized startPos is overwritten here by the current local position, and finishpos
        // takes the same z.
        startPos = drillHead.localPosition;
        finishpos.z = startPos.z;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // coroutine stays set through MoveDown and MoveUp, and is cleared at the end of MoveUp
            // or when disabling stops the moves.
            if (coroutine == null)
            {
                coroutine = StartCoroutine(MoveDown());
            }
        }
    }

    private IEnumerator MoveUp()
    {
        MasterAudio.PlaySoundAndForget(
            "deflate",
            1f
           );

        // The head snaps to finishpos, including its x, so the rise starts exactly there and not
        // at the overshoot left by MoveDown.
        drillHead.localPosition = finishpos;
        while (drillHead.localPosition.y <= startPos.y)
        {
            drillHead.transform.localPosition += new Vector3(0f, Time.deltaTime * 15, 0f);
            yield return new WaitForEndOfFrame();
        }
        coroutine = null;
    }

    private IEnumerator MoveDown()
    {
        MasterAudio.PlaySoundAndForget(
            "deflate",
            1f
           );

        drillHead.localPosition = startPos;
        while (drillHead.transform.localPosition.y >= finishpos.y)
        {
            drillHead.transform.localPosition -= new Vector3(0f, Time.deltaTime * 15, 0f);
            yield return new WaitForEndOfFrame();
        }
        // MoveUp is not stored, so coroutine keeps the MoveDown handle and stays non-null until
        // MoveUp sets it to null.
        StartCoroutine(MoveUp());
    }

    private void OnDisable()
    {
        coroutine = null;
    }
}
