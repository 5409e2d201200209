/*
 * Shows a 3D preview of one player model inside UI, tinted black or white at random each time Init
 * runs. The model is built from the PlayersSettings prefab for the type, moved onto the UI layer,
 * and given its own material instance. Both are destroyed before a different type is built.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerItemVIPView : MonoBehaviour
{
    [SerializeField]
    private Image borderImage;
    [SerializeField]
    private Image vipIconImage;
    [SerializeField]
    private Transform modelRoot;
    [SerializeField]
    private PlayersSettings _playersSettings;

    private EPlayerType _playerType;
    private GameObject modelObj;
    private Material modelMat;


    public void Init(EPlayerType playerType)
    {
        // The model is rebuilt only when none exists or the type changed, so repeated Init calls
        // for the same type just re-roll the tint.
        if(modelObj == null || _playerType != playerType)
        {
            PlayerPreviewCreate(playerType);
        }
        _playerType = playerType;

        // Random.Range(0, 100) gives 0 to 99, so values 51 to 99 (49 of 100) show the model
        // blacked out, and 0 to 50 show it in white.
        if (Random.Range(0, 100) > 50)
        {
            ChangePlayerViewHide(true);
        }
        else
        {
            ChangePlayerViewHide(false);
        }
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

        // Renderer.material returns a per-object material instance, so tinting it leaves the
        // shared prefab material alone, and it is destroyed with the model.
        modelMat = modelObj.GetComponent<Renderer>().material;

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

    private void ChangePlayerViewHide(bool isBlocked)
    {
        // If the preview could not be built, there is no model to tint.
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
