using UnityEngine;

public class ScreenRefactor : MonoBehaviour
{
    [SerializeField]
    private RectTransform screenRoot;

    // Start is called before the first frame update
    void Start()
    {
        // Gap between the top of the safe area and the screen top, in pixels; with a 2436-pixel
        // screen and safeArea.yMax 2304 this is 132.
        float deltaHeight = Screen.height - Screen.safeArea.yMax;
        // Only the top offset is changed, so the horizontal inset stays as set in the scene.
        Vector2 newPadding = new Vector2(screenRoot.offsetMax.x, -deltaHeight);
        screenRoot.offsetMax = newPadding;
    }
}
