/*
 * Follows trackingObject along x, minus an offset: it snaps forward when the target is ahead or
 * VIP is on, drifts back when it leads the target by over one unit, and stops once the player has
 * died.
 */
using NSGameData;
using UnityEngine;


public class CamTrack : MonoBehaviour
{
    public static CamTrack Instance { get; private set; }

    [SerializeField] Transform trackingObject;
    [SerializeField] Vector2 sourceAspect;
    [SerializeField] Vector3 offset;
    [SerializeField] bool offsetByAspect;


    private void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        Instance = this;
        Place();
    }

    void Start()
    {
        if (offsetByAspect)
        {
            float currentAspect = (float)Screen.height / Screen.width;
            // With sourceAspect (9, 16) and a 1080x2340 screen, 1.778 / 2.167 gives about 0.82,
            // shrinking the offset on taller screens.
            float difference = (sourceAspect.y / sourceAspect.x) / currentAspect;
            offset *= difference;
        }

        Debug.Log(offset);
    }

    void LateUpdate()
    {
        if (PlayerBottleManager.ActiveState == PlayerBottleManager.State.Died)
        {
            return;
        }

        Vector3 target = trackingObject.position - offset;

        Vector3 myPosition = transform.position;

        if (myPosition.x < target.x || StateGameManager.Instance.IsVipOn)
        {
            myPosition.x = target.x;
        }

        if (myPosition.x > target.x + 1)
        {
            // Backs off at a rate proportional to the gap; a 3-unit gap at 0.02 s per frame moves
            // 0.06.
            myPosition.x -= Time.deltaTime * (myPosition.x - target.x);
        }

        transform.position = myPosition;
    }

    public void Place()
    {
        Vector3 target = trackingObject.position;
        Vector3 myPosition = transform.position;

        myPosition.x = target.x;

        transform.position = myPosition;
    }
}
