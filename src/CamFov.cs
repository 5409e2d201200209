/*
 * Keeps the horizontal view of the 1080x1920 reference at defaultFov: the vertical angle is turned
 * into a horizontal one, then back into a vertical one for the current aspect, floored at minFov.
 */
using UnityEngine;
 
[RequireComponent(typeof(Camera))]
public class CamFov : MonoBehaviour
{
    [SerializeField] float defaultFov = 60f;
    [SerializeField] float minFov = 60f;
    [SerializeField] int defaultWidth = 1080;
    [SerializeField] int defaultHeight = 1920;
    [SerializeField] private Camera thisCamera;
 
     float hFovRads;
     void Start()
     {
         float aspect = (float)defaultWidth/defaultHeight;
         float fovRads = defaultFov * Mathf.Deg2Rad;
         hFovRads = 2 * Mathf.Atan(Mathf.Tan(fovRads/2) * aspect);
 
         float curAspect = (float)Screen.width/Screen.height;
         float curFovRads = 2 * Mathf.Atan(Mathf.Tan(hFovRads/2) / curAspect);
 
         // For a 1080x2340 screen this gives about 70 degrees.
         thisCamera.fieldOfView = Mathf.Max(minFov, curFovRads * Mathf.Rad2Deg);
     } 
}
