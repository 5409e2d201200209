/*
 * Shop tile for one player skin: Init stores the data and rebuilds the 3D preview only when none
 * exists or the type changed, then UpdateView sets the ad counter, selected border, icon and
 * preview tint from the saved unlock state. The preview is instantiated under modelRoot, moved to
 * the UI layer, and its material instance is kept so locked skins render black and unlocked ones
 * white. Clicking the tile passes its data to onClick.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VitrinePlayerItemView : MonoBehaviour,  IPointerClickHandler
{
    [SerializeField] private Image bgImage;
    [SerializeField] private Image borderImage;
    [SerializeField] private Image instaIconImage;
    [SerializeField] private Image vipIconImage;
    [SerializeField] private GameObject adsCountRoot;
    [SerializeField] private Text adsCountText;
    
    [SerializeField] private Transform modelRoot;
    
    [SerializeField] private PlayersSettings _playersSettings;
    
    public Action<PlayerData> onClick;

    private PlayerData _playerData;
    
    
    public PlayerData PlayerData => _playerData;
    
    private GameObject modelObj;
    private Material modelMat;

    public void Init(PlayerData playerData)
    {
        var needCreateModel = false;

        // The short-circuit keeps the old data from being read before the first Init, since a
        // model only exists once data has been set.
        if (modelObj == null || _playerData.PlayerType != playerData.PlayerType)
        {
            needCreateModel = true;
        }
        
        _playerData = playerData;
        
        UpdateView(needCreateModel);
    }

    public void UpdateView(bool createModel)
    {
        if (_playerData == null)
            return;
        
        if (createModel)
        {
            PlayerPreviewCreate(_playerData.PlayerType);
        }
        
        
        var isUnlocked = NSGameData.GameData.Instance.IsPlayerUnlocked(_playerData.PlayerType);

        if (_playerData.groupType == EPlayerGroupType.ForAds)
        {
            var stateData = NSGameData.GameData.Instance.GetPlayerStateData(_playerData.PlayerType);
            // Ads still to watch; e.g. if the preset were 3 with 1 shown, 2 remain and the label
            // reads x2.
            var restCounter = GamePresets.SHP_ADS_COUNT_FOR_UNLOCK - stateData.adsShowed;
            
            if (restCounter > 0)
            {
                adsCountText.text = String.Format("x{0}", restCounter);
            }
            else
            {
                // Once no ads remain, saved data and the state record are updated and the skin
                // counts as unlocked, so the counter hides.
                NSGameData.GameData.Instance.SetPlayerLockStatus(_playerData.PlayerType, true);
                stateData.isUnlocked = true;
                isUnlocked = true;
            }
            
            adsCountRoot.SetActive(!isUnlocked);
        }
        else
            adsCountRoot.SetActive(false);
        
        // The border marks the skin that is currently selected.
        borderImage.gameObject.SetActive(_playerData.PlayerType == NSGameData.GameData.Instance.CurrentPlayer);
        
        // The icon shows only for locked skins with isInstagram set.
        instaIconImage.gameObject.SetActive(_playerData.isInstagram && !isUnlocked);
        

        ChangePlayerViewHide(isUnlocked);
    }

    private void PlayerPreviewCreate(EPlayerType playerType)
    {
        if (modelObj != null)
        {
            // The material is destroyed too, as Renderer.material returns a per-renderer copy that
            // would otherwise stay alive.
            Destroy(modelObj);
            modelObj = null;
            Destroy(modelMat);
            modelMat = null;
        }
        
        var prefData = _playersSettings.GetPlayerData(playerType);
        if( prefData == null)
            return;
        
        modelObj = Instantiate(prefData.bottlePrefab, modelRoot, false);
        modelObj.transform.SetParent(modelRoot);
        modelObj.transform.localPosition = Vector3.zero;

        // NoneBottle gets no material, so ChangePlayerViewHide leaves it untinted.
        if(playerType != EPlayerType.NoneBottle)
            modelMat = modelObj.GetComponent<Renderer>().material;

        // Every child, inactive ones included, moves to the UI layer with the root.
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
    
    private void ChangePlayerViewHide(bool isUnlocked)
    {
        if (_playerData.PlayerType == EPlayerType.NoneBottle || modelMat == null)
            return;
            
        if (isUnlocked)
        {
            modelMat.color = Color.white;
        }
        else
        {
            modelMat.color = Color.black;
        }
        
    }

    // IPointerClickHandler implementation
    public void OnPointerClick(PointerEventData eventData)
    {
        // Null-conditional, so a tile with no listener ignores clicks.
        onClick?.Invoke(_playerData);
    }
}
