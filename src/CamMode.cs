/*
 * Shows either the standard or the VIP camera object, taking the first state from StateGameManager
 * in Start and later changes from GameData's VIP event, and publishes the shown Camera in the
 * static ActiveCamera.
 */
using NSGameData;
using UnityEngine;

public class CamMode : MonoBehaviour
{
    [SerializeField] private GameObject standardCamera;
    [SerializeField] private GameObject vipCamera;

    private Camera _vipCamera;
    private Camera _standardCamera;

    public static Camera ActiveCamera;
    
    private void Awake()
    {
        // Subscribed for the object's lifetime; OnDestroy unsubscribes.
        GameData.Instance.OnVipModeChanged += OnCamModeUpdated;
        
        _vipCamera = vipCamera.GetComponent<Camera>();
        _standardCamera = standardCamera.GetComponent<Camera>();
    }

    private void OnDestroy()
    {
        GameData.Instance.OnVipModeChanged -= OnCamModeUpdated;
    }

    private void OnCamModeUpdated(bool enabled)
    {
       UpdateMode(enabled);
    }
    private void Start()
    {
        UpdateMode(StateGameManager.Instance.IsVipOn);
    }

    private void UpdateMode(bool vipModeEnabled)
    {
        standardCamera.SetActive(!vipModeEnabled);
        vipCamera.SetActive(vipModeEnabled);
        // ActiveCamera is shared by all instances, so with several CamMode objects the one updated
        // last decides its value.
        ActiveCamera = vipModeEnabled ? _vipCamera : _standardCamera;
    }
}
