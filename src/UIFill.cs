/*
 * Level progress bar for the HUD: two labels show the current and next level numbers, and the fill
 * image follows the progress checker's normalized progress every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIFill : MonoBehaviour
{
    [SerializeField] private Text labelA;
    [SerializeField] private Text labelB;
    [SerializeField] private Image levelProgress;

    private void Start()
    {
        NewRoom();
    }

    public void NewRoom()
    {
        if (NSGameData.GameData.Instance.LastRoomType != LevelsControl.RoomType.Undefined)
        {
            int lvlCounter = NSGameData.GameData.Instance.ProgressLvl;
            // A negative saved level is raised by one, e.g. -1 becomes 0, giving labels 1 and 2.
            if (lvlCounter < 0)
                lvlCounter++;
            labelA.text = (lvlCounter + 1).ToString();
            labelB.text = (lvlCounter + 2).ToString();
        }
        else
        {
            // With no last room type recorded, the numbers come from the progress checker's
            // current level instead.
            labelA.text = (UIController.Instance.ProgressChecker.CurrentLevel + 1).ToString();
            labelB.text = (UIController.Instance.ProgressChecker.CurrentLevel + 2).ToString();
        }
    }

    private void FillUpdate()
    {
        levelProgress.fillAmount = UIController.Instance.ProgressChecker.CurrentProgressNormalized;
    }

    private void Update()
    {
        FillUpdate();
    }
}
