/*
 * When the player hits, slides the top or the bottom shelf, chosen at random, along local +z until
 * it passes posZ. The shelf then waits 1.5 seconds, slides back to the z it had before the hit,
 * and waits 1.5 seconds more before another hit can start a move. startPosZ and coroutine are
 * shared by both coroutines, so only one shelf moves at a time.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class OpenPropsDoors : MonoBehaviour
{
    [SerializeField]
    private Transform topShelf;
    [SerializeField]
    private Transform downShelf;
    [SerializeField]
    private float posZ = 0.5f;
    [SerializeField]
    private float speed = 0.5f;
    private Coroutine coroutine;
    private float startPosZ;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if (coroutine == null)
            {
                // The integer Range excludes its upper bound, so this picks 0 or 1 with equal
                // chance.
                if (Random.Range(0,2) == 0)
                {
                    // The rest z is captured before each open, so CloseDoor knows where to return
                    // the shelf.
                    startPosZ = topShelf.localPosition.z;
                    coroutine = StartCoroutine(OpenDoor(topShelf));
                }
                else
                {
                    startPosZ = downShelf.localPosition.z;
                    coroutine = StartCoroutine(OpenDoor(downShelf));
                }
            }
        }
    }

    private IEnumerator OpenDoor(Transform _transform)
    {
        SFX.Shelf_2();

        // posZ is an absolute local z, not an offset. With speed 0.5, a shelf at z 0 reaches 0.5
        // in about one second.
        while (_transform.localPosition.z <= posZ)
        {
            _transform.localPosition += new Vector3(0f, 0f, Time.deltaTime * speed);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1.5f);
        // CloseDoor is not stored, so coroutine keeps the OpenDoor handle until CloseDoor clears
        // it.
        StartCoroutine(CloseDoor(_transform));
    }

    private IEnumerator CloseDoor(Transform _transform)
    {
        SFX.Shelf_2();

        while (_transform.localPosition.z >= startPosZ)
        {
            _transform.localPosition -= new Vector3(0f, 0f, Time.deltaTime * speed);
            yield return new WaitForEndOfFrame();
        }
        // The loop stops past the rest z, so the shelf is put back on it.
        _transform.localPosition = new Vector3(_transform.localPosition.x, _transform.localPosition.y, startPosZ);
        yield return new WaitForSeconds(1.5f);

        coroutine = null;
    }

    private void OnDisable()
    {
        coroutine = null;
    }
}
