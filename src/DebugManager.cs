/*
 * Turns off all Unity log output when the object wakes.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{
    private void Awake()
    {
        Debug.unityLogger.logEnabled = false;
    }
}
