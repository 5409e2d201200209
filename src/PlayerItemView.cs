/*
 * A scroller cell that shows one player's 3D model from PlayerItemData, rebuilt on every refresh.
 * It is black when IsBlocked is set and white otherwise. UpdateByData stores the data and calls
 * RefreshCellView. That builds the model from PlayersSettings under modelRoot, moves it to the UI
 * layer, then tints its material instance.
 */
using UnityEngine;

using EnhancedUI.EnhancedScroller;


public class PlayerItemView : EnhancedScrollerCellView
{
    [SerializeField]
    private Transform modelRoot;

    [SerializeField]
    private PlayersSettings _playersSettings;

    private PlayerItemData _itemData;

    private GameObject modelObj;
    private Material modelMat;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public virtual void UpdateByData(PlayerItemData data)
    {
        _itemData = data;

        RefreshCellView();
    }

    public override void RefreshCellView()
    {
        if (_itemData == null)
            return;

        // The model is rebuilt on every refresh, even when the player type is unchanged.
        PlayerPreviewCreate(_itemData.PlayerData.PlayerType);

        ChangePlayerViewHide(_itemData.IsBlocked);
    }

    private void PlayerPreviewCreate(EPlayerType playerType)
    {
        if (modelObj != null)
        {
            Destroy(modelObj);
            modelObj = null;
            Destroy(modelMat);
            modelMat = null;
        }

        PlayerData playerData = _playersSettings.GetPlayerData(playerType);
        if (playerData == null)
        {
            return;
        }

        modelObj = Instantiate(playerData.bottlePrefab, modelRoot, false);
        modelObj.transform.SetParent(modelRoot);
        modelObj.transform.localPosition = Vector3.zero;

        // Renderer.material creates a per-object instance, which is why PlayerPreviewCreate
        // destroys it along with the model.
        modelMat = modelObj.GetComponent<Renderer>().material;

        // LayerMask.NameToLayer returns -1 when no "UI" layer exists. GetComponentsInChildren with
        // true includes the root and inactive children.
        LayerReset(modelObj, LayerMask.NameToLayer("UI"));

    }

    private void LayerReset(GameObject go, int layerNumber)
    {
        if (go == null)
            return;
        go.layer = layerNumber;
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }

    /// <summary>
    /// Blocked skins show as black silhouettes. Nothing is tinted if the preview failed to build.
    /// </summary>
    private void ChangePlayerViewHide(bool isBlocked)
    {
        if (modelMat == null)
            return;

        if (isBlocked)
        {
            modelMat.color = Color.black;
        }
        else
        {
            modelMat.color = Color.white;
        }
    }
}
