/*
 * Rating dialog: clicking a star sets the vote, which shows that many star images and enables OK
 * only for a vote above zero. Each show resets the vote and saves that the dialog was displayed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRateUs : UIScreen
{
	[SerializeField]
	private List<Image> starsUpvote = null;
	[SerializeField] private Button btnOk = null;
	private int currentVote = 0;

	protected override void OnAwake()
	{
		base.OnAwake();
		currentVote = 0;
		UpdateStars();
	}

	private void UpdateStars()
	{
		// Stars below the vote are shown and the rest hidden; e.g. vote 3 with five images shows
		// indices 0 to 2 and hides 3 and 4.
		for(int i = 0; i < currentVote; i++)
        {
			starsUpvote[i].gameObject.SetActive(true);
		}

		for (int i = currentVote; i < starsUpvote.Count; i++)
		{
			starsUpvote[i].gameObject.SetActive(false);
		}

		if (currentVote == 0)
			btnOk.interactable = false;
		else
			btnOk.interactable = true;
	}

	protected override void OnUpdateStart()
	{
		base.OnUpdateStart();
		currentVote = 0;
		UpdateStars();
		NSGameData.GameData.Instance.RateShowed = true;
		NSGameData.GameData.Instance.Save();
	}

	public void OnBtnStarClicked(int counter)
    {
		currentVote = counter;
		UpdateStars();
	}

	public void OnOkClicked()
	{
		NSGameData.GameData.Instance.Rated = true;
		NSGameData.GameData.Instance.Save();
		// Only a five-star vote opens the page; any vote marks the game as rated.
		if(5 == currentVote)
        {
			Application.OpenURL("http://play.google.com/store/apps/details?id=com.games.bottle");
		}
		Return();
	}

    public void OnCloseClicked()
	{
		Return();
	}
}
