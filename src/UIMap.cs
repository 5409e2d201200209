/*
 * Map screen. Its exit button returns to the previous screen, and each time it starts updating it
 * refreshes every active level button beneath it.
 */
using UnityEngine;

public class UIMap : UIScreen
{
    [SerializeField]
    private Transform levelButtonRoot;
    [SerializeField]
    private UILevelButton levelButtonPrefab;

    public void OnBtnExitClick()
    {
        Return();
    }

    protected override void OnUpdateStart()
    {
        base.OnUpdateStart();

        UILevelButton[] items = GetComponentsInChildren<UILevelButton>();

        for (int i=0; i<items.Length; i++)
        {
            items[i].Refresh();
        }
    }
}
