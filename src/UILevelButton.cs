/*
 * Drives one room button. Awake collects its child UIBottle components once, and Refresh fills
 * them from the room's saved progress and switches every sprite between the active and inactive
 * sets. A click starts a room and returns to the previous UI.
 */
using NSGameData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevelButton : MonoBehaviour {

    [SerializeField] Button button;
    [SerializeField] Image buttonIcon;
    [SerializeField] Image buttonOutline;
    [SerializeField] Image buttonGradient;

    [SerializeField] Sprite activeIcon;
    [SerializeField] Sprite inactiveIcon;

    [SerializeField] Sprite activeOutline;
    [SerializeField] Sprite inactiveOutline;

    [SerializeField] Sprite activeGradient;
    [SerializeField] Sprite inactiveGradient;

    [SerializeField]
    LevelsControl.RoomType roomType = LevelsControl.RoomType.Undefined;

    List<UIBottle> bottles = new List<UIBottle>();

    void Awake() {
        button.onClick.AddListener(OnButtonClick);
        bottles.AddRange(GetComponentsInChildren<UIBottle>());
    }

    public void OnButtonClick() {
        StateGameManager.Instance.StartRoom();
        UIController.Return();
    }

    internal void Refresh() {
        int i = 0;
        int levelsOnBottle = GamePresets.LEVELS_TO_UNLOCK_NEXT_ROOM;
        int roomProgress = GameData.Instance.GetRoomProgress(roomType);
        bool isInteractable;

        foreach(var bottle in bottles) {
            // Each bottle holds LEVELS_TO_UNLOCK_NEXT_ROOM levels; e.g. with 5 per bottle and
            // progress 7, the bottles get 1.4, 0.4 and -0.6. The Image fill clamps to 0–1, and
            // zero or below shows the inactive outline.
            bottle.Set((roomProgress - i * levelsOnBottle) /(float) levelsOnBottle);
            i++;
            button.interactable = roomProgress >= 0;
        }

        // Negative progress marks the room locked: the button is disabled and shows inactive
        // sprites.
        isInteractable = roomProgress >= 0;
        button.interactable = isInteractable;
        buttonIcon.sprite = isInteractable ? activeIcon : inactiveIcon;
        buttonOutline.sprite = isInteractable ? activeOutline : inactiveOutline;
        buttonGradient.sprite = isInteractable ? activeGradient : inactiveGradient;
    }

    void OnValidate() {
        button = GetComponentInChildren<Button>(true);
    }
}
