using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using Zenject;
using UniRx;

/// <summary>
/// Single scene-wide screen manager: instantiates screens once per type, keeps a visibility stack,
/// and reacts to game state changes.
/// </summary>
public class UIController : MonoBehaviour
{
	private static UIController instance = null;
	[SerializeField] private GameObject screensRoot = null;
	[SerializeField] private GameObject hudRoot = null;
	[SerializeField] private GameObject waitingRoot = null;
	[SerializeField] private UISettings _uiSettings = null;
	[SerializeField] private GameController gamePlay = null;
	[SerializeField] private StateGameManager _stateGameManager = null;
	[SerializeField] private GameObject _testScreen = null;
	[Inject] private ProgressChecker _progressChecker = null;

	public static UIController Instance { get => instance; }

	public ProgressChecker ProgressChecker { get => _progressChecker; }
	public GameController GamePlay { get => gamePlay; }
	public UIScreen TopScreen {
		get {
			if (screenStack.Count > 0)
			{
				return screenStack[screenStack.Count - 1];
			}
			else
			{
				return null;
			}
		}
	}

	private Dictionary<EUIType, UIScreen> instantiatedScreens = new Dictionary<EUIType, UIScreen>();
	/// <summary>
	/// List of screens which are currently on (visible).
	/// when you send a screen to the stack it will add the new screen to the screen stack,
	/// turning it on, and then turn last scren in stack off.
	/// When you return from a screen you will remove the last screen in the stack from the scene,
	/// Turning it off, and then turn the new last screen in the stack On.
	/// This will let it act like a stack in a way that is more extendable and will let old screens stay
	/// loaded without the need to recall them.
	/// </summary>
	private List<UIScreen> screenStack = new List<UIScreen>();
	private UiScreenIngame _hud = null;
	private UIScreen currentScreen = null;
	private UIScreen waitingScreen = null;
	public UiScreenIngame Hud { get => _hud; }
	public GameObject ScreensRoot { get => screensRoot; }
	/// <summary>
	/// Height over width, so taller phones give larger values; 1.33 is used until Awake measures
	/// the screen.
	/// </summary>
	private float currentAspectRatio = 1.33f;  // Default
	public float CurrentAspectRatio { get => currentAspectRatio; }
	public bool IsNarrowScreen { get => currentAspectRatio > GamePresets.SCREEN_ASPECT_RATIO_LIMIT; }

	private void Awake()
	{
		// Only the first instance registers subscriptions and measures the screen; a later copy
		// does not replace it.
		if (Instance == null)
		{
			instance = this;
			_stateGameManager.StateChangeAsObservable().Subscribe(OnStateChange);
			gamePlay.StateChangeAsObservable().Subscribe(OnGamePlayStateChange);
			Debug.LogFormat("{0}", Screen.currentResolution);
			Debug.LogFormat("{0}   {1}", Screen.width, Screen.height);
			// Example: 1080x2340 gives about 2.17, which IsNarrowScreen compares against
			// SCREEN_ASPECT_RATIO_LIMIT.
			currentAspectRatio = (float)Screen.height / Screen.width;
		}

		if( !Profile.PlayerProfile.FirstStart)
			_testScreen.SetActive(true);
		else
			_testScreen.SetActive(false);
	}

	// Transit
	public static void ShowTransit()
	{
		if (Instance != null)
		{
			/// You should try not to initialize any screens when they are sent,
			/// The screen should init itself in awake.
			/// Otherwise you may run into awkward frame issues on instantiation
			/// We should try to limit screen count, and only have a
			/// few that we send to instead of many instantiations.
			
			if (Instance.waitingScreen == null)
			{
				// The waiting overlay lives under its own root and outside the stack, so showing
				// it never turns other screens off.
				UIData data = Instance._uiSettings.screensPrefabs.Find(x => x.screenType == EUIType.WaitingScreen);
				if (data != null)
				{
					if (data.screenPrefab != null)
					{
						GameObject newScreen = Instantiate(data.screenPrefab, Instance.waitingRoot.transform, false);
						UIScreen screen = newScreen.GetComponent<UIScreen>();
						screen.transform.SetParent(Instance.waitingRoot.transform);
						Instance.waitingScreen = screen;
					}
				}
			}

			if (Instance.waitingScreen != null)
			{
				Instance.waitingScreen.On();
			}
		}
	}

	public static void HideTransit()
	{
		if (Instance != null)
		{
			if (Instance.waitingScreen != null)
			{
				Instance.waitingScreen.Off();
			}
		}
	}

	/// <summary>
	/// Reuses a cached screen when one exists; returns null if there is no instance or no prefab
	/// for the type.
	/// </summary>
	public static UIScreen ShowWindow(EUIType screenType)
	{
		if (Instance != null)
		{
			UIScreen screen = null;
			// Check to see if we have instantiated it yet
			if (Instance.instantiatedScreens.ContainsKey(screenType))
			{
				screen = Instance.instantiatedScreens[screenType];
			}
			else
			{
				screen = Instance.CreateWindow(screenType);
			}

			if (screen != null)
			{
				if (Instance.TopScreen != null)
				{
					// Only the previous top is turned off; it stays in the stack so Return can
					// show it again.
					Instance.TopScreen.Off();
				}
				// Showing a screen already in the stack adds it a second time.
				Instance.screenStack.Add(screen);
				screen.On();
				return screen;
			}
		}
		return null;
	}
	public static void HideWindow(EUIType screenType)
	{
		if (Instance != null)
		{
			// Removes the first match by type, wherever it sits in the stack, and does not turn on
			// the new top.
			UIScreen screen = Instance.screenStack.Find(x => x.ScreenType == screenType);
			if (screen != null)
			{
				screen.Off();
				Instance.screenStack.Remove(screen);
			}
		}
	}

	public static void Return()
	{
		if (Instance != null && Instance.screenStack.Count > 0)
		{
			if (Instance.TopScreen != null)
			{
				Instance.TopScreen.Off();
				// After removing the top, the next one down becomes TopScreen and is turned on.
				Instance.screenStack.RemoveAt(Instance.screenStack.Count - 1);
			}
            if (Instance.TopScreen != null)
            {
				Instance.TopScreen.On();
			}
		}
	}

    public static void CloseAllWindows()
    {
		if (Instance != null && Instance.screenStack.Count > 0)
		{
			if (Instance.TopScreen != null)
			{
				Instance.TopScreen.Off();
			}

			// Only the top screen gets Off; lower entries were already turned off when covered.
			EmptyStack();
		}
	}
	
	public static void EmptyStack()
    {
		if (Instance != null)
		{
			Instance.screenStack.Clear();
		}
	}

	/// <summary>
	/// Immediate hide with no animation or hide events, for the HUD and game over screen.
	/// </summary>
	private void CloseAllNow()
	{
		if(_hud != null)
			_hud.OffNow();
		if (instantiatedScreens.ContainsKey(EUIType.GameOverScreen))
		{
			instantiatedScreens[EUIType.GameOverScreen].OffNow();
		}
	}

	public void EndLevelOn()
    {
		// A lost level goes through the revive check; a won level goes straight to rewards.
		if (!gamePlay.IsWon)
		{
			StartCoroutine(DelayedReviveOn());
		}
        else
        {
			StartCoroutine(DelayedFailOn());
		}
    }

	IEnumerator DelayedReviveOn()
    {
        yield return new WaitForSeconds(0.5f);
		if (_stateGameManager.NeedRevive)
		{
			UIController.ShowWindow(EUIType.SecondChanceScreen);
		}
		else
		{
			UIController.ShowWindow(EUIType.GameOverScreen);
		}
    }

	IEnumerator DelayedFailOn()
	{
		yield return new WaitForSeconds(0.5f);

		// Currency is granted after the delay, just before the game over screen opens.
		if (gamePlay.IsWon)
		{
			NSGameData.GameData.Instance.AddCurrency(StateGameManager.Instance.CurrencyReward);
		}
		
		UIController.ShowWindow(EUIType.GameOverScreen);
	}

	public void IngameOn()
	{
		if (_hud == null)
		{
			_hud = CreateIngame();
		}

		_hud.On();
	}

	public void IngameOff()
    {
		if (_hud != null)
		{
			_hud.Off();
		}
	}
	
	private void OnStateChange(StateGameManager.StateChange status)
	{
		Debug.Log("[UIM] GameControl listen change: " + status.newState + " old:" + status.oldState);

		// Old state is handled first so windows from the previous state close before the new state
		// opens its own.
		switch (status.oldState)
		{
			case StateGameManager.State.MainMenu:
				{
					CloseAllWindows();
					break;
				}
			
			case StateGameManager.State.GameFinish:
				{
					IngameOff();
					CloseAllWindows();
					break;
				}
		}

		switch (status.newState)
        {
            case StateGameManager.State.MainMenu:
				{
					ShowWindow(EUIType.MainMenuScreen);
					break;
				}
            case StateGameManager.State.GameFinish:
				{
					EndLevelOn();
					break;
				}

			case StateGameManager.State.GamePlay: 
				{
					IngameOn();
					break;
				}
		}
	}

	private void OnGamePlayStateChange(GameController.StateChange newState)
    {
	}

	/// <summary>
	/// Returns null when the type is already cached; ShowWindow checks the cache first so this path
	/// is not hit there.
	/// </summary>
	private UIScreen CreateWindow(EUIType screenType)
    {
		// Dont want to instantiate if it is already here
		if (!instantiatedScreens.ContainsKey(screenType))
		{
			UIData data = _uiSettings.screensPrefabs.Find(x => x.screenType == screenType);
			if (data != null)
			{
				if (data.screenPrefab != null)
				{
					GameObject newScreen = Instantiate(data.screenPrefab, screensRoot.transform, false);
					UIScreen screen = newScreen.GetComponent<UIScreen>();
					screen.transform.SetParent(screensRoot.transform);
					instantiatedScreens.Add(screenType, screen);
					return screen;
				}
			}
		}
		return null;
	}

	private UiScreenIngame CreateIngame()
    {
		if (_hud == null)
		{
			if (_uiSettings.hudPrefab != null)
			{
				GameObject newScreen = Instantiate(_uiSettings.hudPrefab, hudRoot.transform, false);
				if (newScreen != null)
				{
					UiScreenIngame screen = newScreen.GetComponent<UiScreenIngame>();
					newScreen.transform.SetParent(hudRoot.transform);
					_hud = screen;
					return _hud;
				}
			}
		}

		return null;
	}

	private void Update()
	{
		// THIS WILL KEY OFF UP SO IT WONT BE CALLED ANY TIME IT HOLDS DOWN
		// DON'T USE GetKey()
		// ALSO BACK KEY IN ANDROID (WHICH ESCAPE IS MAPPED TO) IS NOT
		// IN A GOOD SPOT TO LET YOU HAVE LOGIC ON WHEN RELEASED
		// WITH 'GetKeyUp()' IT CLEARS THE KEY SO IT WONT CALL IT ON
		// FUTURE FRAMES
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (Instance.TopScreen != null)
			{
				// Just an example, we want different logic in different screens
				switch (Instance.TopScreen.ScreenType)
				{
					case EUIType.MainMenuScreen:
					case EUIType.GameOverScreen:
					case EUIType.GamePlayHUD:
					case EUIType.SecondChanceScreen:
					case EUIType.WaitingScreen:
					default:
						{
							// Releasing Escape quits wherever the screen on top takes no Back.
							Application.Quit();
							break;
						}
					case EUIType.ShopScreen:
					case EUIType.VipReminderScreen:
					case EUIType.RateUsScreen:
					case EUIType.MapScreen:
						{
							UIController.Return();
							break;
						}
					case EUIType.GdprScreen:
					{
						// On the consent screen Back only moves from the Select page to
						// Description; other pages quit.
						UiScreenHello helloScreen = (UiScreenHello)TopScreen;
						if(helloScreen.CurrentPage == UiScreenHello.PageType.Select)
						{
							helloScreen.DescriptionCanvOn();
						}
						else
						{
							Application.Quit();
						}
							break;
					}
				}
			}
		}
	}

	void OnApplicationPause(bool pause)
	{
	}
}
