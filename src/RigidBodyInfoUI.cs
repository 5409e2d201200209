/*
 * Debug overlay that prints the body's Z angular velocity, its normalized negated Z angle and its
 * vertical velocity to a label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class RigidBodyInfoUI : MonoBehaviour
{
    [SerializeField]
    private Text label;

    [SerializeField]
    private Rigidbody body;

    void Start()
    {

    }

    private float NormalizeAndClapAngle(float a)
    {
        // C# remainder keeps the sign, so negatives are lifted into 0..360: -450 becomes -90, then
        // 270.
        a %= 360;
        for (; a < 0; a += 360) { }
        return a;
    }

    void Update()
    {
        var s = "";
        s += "avZ:" + body.angularVelocity.z + "\n";
        s += "naZ:" + NormalizeAndClapAngle(-body.rotation.eulerAngles.z) + "\n";
        s += "vY:" + body.velocity.y;

        label.text = s;
    }
}
