/*
 * Starts the table's Rigidbody kinematic. The first player hit releases it to physics and turns
 * legTransform by −63 degrees about world z over about 0.7 seconds, with the shelf sound.
 * coroutine is never cleared here, so the fall happens only once per component.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class TableFalling : MonoBehaviour
{
    [SerializeField]
    private Transform legTransform;
    private Coroutine coroutine;
    private Rigidbody rb;

    private void Start()
    {
        rb = this.gameObject.GetComponent<Rigidbody>();
        rb.isKinematic = true;
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if (coroutine == null)
            {
                coroutine = StartCoroutine(DropLeg(Vector3.forward * -63, 0.7f));
            }
        }
    }

    private IEnumerator DropLeg(Vector3 byAngles, float inTime)
    {
        SFX.Shelf_2();

        var fromAngle = legTransform.rotation;
        // The target is the leg's current world angles plus the offset, so the turn is relative to
        // where the leg stands.
        var toAngle = Quaternion.Euler(legTransform.eulerAngles + byAngles);
        // The body is released before the leg turns, so the table falls while the leg swings.
        rb.isKinematic = false;

        for (var t = 0f; t < 1; t += Time.deltaTime / inTime)
        {
            legTransform.rotation = Quaternion.Slerp(fromAngle, toAngle, t);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1.5f);

    }
}
