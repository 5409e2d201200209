/*
 * Holds game tuning values as public fields with built-in defaults, and overwrites most of them
 * from Unity Remote Settings whenever any remote keys are present. It keeps one instance across
 * scene loads, and a duplicate destroys its own object in Awake. Awake, Start and the Completed
 * callback each reapply the values. When no keys are cached at Awake, Updated is also hooked and
 * Ready starts false. Each key falls back to the field's current value, so a missing key leaves
 * that field unchanged.
 */
using UnityEngine;

public class RemoteSettingsProvider : MonoBehaviour
{
	/// <summary>
	/// These are public serialized fields, so values set in the inspector replace these
	/// initializers before Awake runs.
	/// </summary>
	public float INTERSTITIAL_INTERVAL = 40;
	public float REWARDED_PROBABLILITY = 1;
	public int RATEUS_FIRSTOCCURRENCE = 30;
	public int RATEUS_INTERVAL = 30;

	public bool INTERSTITIAL_TIMER_STOP = true;
	public bool INTERSTITIAL_ON_LOSE = true;

	public int COIN_REWARD_AMOUNT = 10;
	public int COIN_REWARD_PERCENT = 10;
	public bool COIN_REWARD_ENABLED = true;

	public int FIRST_BOTTLE_PRICE = 250;
	public int NEXT_BOTTLE_PRICE = 1000;

	public int COIN_FRENZY_EVERY_X_LEVEL = 5;
	public int FLOOR_IS_LAVA_EVERY_X_LEVEL = 15;
	public float DOUBLE_FUN_PROBABILITY = 0.5f;

	/** Количество монет, выдаваемое за просмотр одного видео на магазине */
	public int SHOP_COINS_AD_VALUE = 900;

	/*Коэффициент увеличения монет при комбо*/

	public int COIN_MULTYPLY_X_3 = 3;
	public int COIN_MULTYPLY_X_5 = 5;
	public int COIN_MULTYPLY_X_10 = 10;

	/* УПРАВЛЕНИЕ VIP полка 
	 * Показывать с вероятностью 100% каждый 10 уровень и на 11-м уровне */

	/// <summary>
	/// На каждом таком уровне вероятность 100%, что полка покажется на экране Победы
	/// </summary>
	public int VIP_PERIODICAL_SHOW = 10;

	/// <summary>
	/// Всегда показывать на данном уровне и уровне следующим за ним
	///  </summary>
	public int VIP_FIRST_LEVEL_SHOW = 11;

	/// <summary>
	/// Дополнительная раздача бонуса 
	/// </summary>
	public float SECOND_CHANCE_PROBABILITY = 1f;

    /// <summary>
    /// These three have no initializer, so they stay 0 unless the inspector or a remote key sets
    /// them.
    /// </summary>
    public int TOUCHES_TO_REVIVE;
    public int LEVEL_WITHOUT_INTERSTITIAL;
	public float REPLACE_INTERSTITIAL_PROBABILITY;
		

	#region Singlton methods
	/// <summary>
	/// This is the first surviving instance. Later copies compare against it and remove themselves.
	/// </summary>
	private static RemoteSettingsProvider _instance;

	public static RemoteSettingsProvider Instance { get { return _instance; } }
	
	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			// Destroy takes effect at the end of the frame. The return keeps the duplicate from
			// persisting or hooking the RemoteSettings events.
			Destroy(this.gameObject);
			return;
		}
		else
		{
			_instance = this;
		}

		DontDestroyOnLoad(this.gameObject);
		
		HandleRemoteSettings();

		// A count of 0 means no cached remote values yet, so Updated is hooked to apply them when
		// they arrive.
		if (RemoteSettings.GetCount() == 0)
		{
			RemoteSettings.Updated += HandleRemoteSettings;
			Ready = false;
		}
		else
		{
			Ready = true;
		}
		// Completed fires after each fetch. It logs whether the values came from the server and
		// whether they changed, then reapplies them.
		RemoteSettings.Completed += RemoteSettingsUpdateCompleted;
	}
	#endregion

	private void RemoteSettingsUpdateCompleted(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
	{
		Debug.LogFormat("RemoteSettingsUpdateCompleted {0} {1} {2}",wasUpdatedFromServer,settingsChanged, serverResponse);
		HandleRemoteSettings();
	}

	void Start()
	{
		// Values are applied once more here, after every Awake in the scene has run.
		HandleRemoteSettings();
	}

	/// <summary>
	/// True when cached remote keys existed at Awake, and false when the class waited for Updated.
	/// </summary>
	public bool Ready;

	private void HandleRemoteSettings()
	{
		Debug.Log("HandleRemoteSettings>");

		// With no remote keys every field keeps its current value. For example,
		// INTERSTITIAL_INTERVAL stays 40. SHOP_COINS_AD_VALUE and the two VIP fields are not read
		// here in any case.
		if (RemoteSettings.GetCount() != 0)
		{
			INTERSTITIAL_INTERVAL = RemoteSettings.GetFloat("INTERSTITIAL_INTERVAL",INTERSTITIAL_INTERVAL);
			Debug.LogFormat("INTERSTITIAL_INTERVAL {0}",INTERSTITIAL_INTERVAL);

			LEVEL_WITHOUT_INTERSTITIAL = RemoteSettings.GetInt("LEVEL_WITHOUT_INTERSTITIAL",LEVEL_WITHOUT_INTERSTITIAL);
			REWARDED_PROBABLILITY = RemoteSettings.GetFloat("REWARDED_PROBABLILITY", REWARDED_PROBABLILITY);
			REPLACE_INTERSTITIAL_PROBABILITY = RemoteSettings.GetFloat("REPLACE_INTERSTITIAL_PROBABILITY",REPLACE_INTERSTITIAL_PROBABILITY);
			RATEUS_FIRSTOCCURRENCE = RemoteSettings.GetInt("RATEUS_FIRSTOCCURRENCE", RATEUS_FIRSTOCCURRENCE);
			RATEUS_INTERVAL = RemoteSettings.GetInt("RATEUS_INTERVAL", RATEUS_INTERVAL);

			INTERSTITIAL_TIMER_STOP = RemoteSettings.GetBool("INTERSTITIAL_TIMER_STOP", INTERSTITIAL_TIMER_STOP);
			INTERSTITIAL_ON_LOSE = RemoteSettings.GetBool("INTERSTITIAL_ON_LOSE", INTERSTITIAL_ON_LOSE);

			TOUCHES_TO_REVIVE = RemoteSettings.GetInt("TOUCHES_TO_REVIVE", TOUCHES_TO_REVIVE);
			SECOND_CHANCE_PROBABILITY = RemoteSettings.GetFloat("SECOND_CHANCE_PROBABILITY", SECOND_CHANCE_PROBABILITY);

			COIN_REWARD_AMOUNT = RemoteSettings.GetInt("COIN_REWARD_AMOUNT", COIN_REWARD_AMOUNT);
			COIN_REWARD_PERCENT = RemoteSettings.GetInt("COIN_REWARD_PERCENT", COIN_REWARD_PERCENT);
			COIN_REWARD_ENABLED = RemoteSettings.GetBool("COIN_REWARD_ENABLED", COIN_REWARD_ENABLED);

			FIRST_BOTTLE_PRICE = RemoteSettings.GetInt("FIRST_BOTTLE_PRICE", FIRST_BOTTLE_PRICE);
			NEXT_BOTTLE_PRICE = RemoteSettings.GetInt("NEXT_BOTTLE_PRICE", NEXT_BOTTLE_PRICE);

			COIN_FRENZY_EVERY_X_LEVEL = RemoteSettings.GetInt("COIN_FRENZY_EVERY_X_LEVEL", COIN_FRENZY_EVERY_X_LEVEL);
			FLOOR_IS_LAVA_EVERY_X_LEVEL = RemoteSettings.GetInt("FLOOR_IS_LAVA_EVERY_X_LEVEL", FLOOR_IS_LAVA_EVERY_X_LEVEL);
			DOUBLE_FUN_PROBABILITY = RemoteSettings.GetFloat("DOUBLE_FUN_PROBABILITY", DOUBLE_FUN_PROBABILITY);

			COIN_MULTYPLY_X_3 = RemoteSettings.GetInt("COIN_MULTYPLY_X_3", COIN_MULTYPLY_X_3);
			COIN_MULTYPLY_X_5 = RemoteSettings.GetInt("COIN_MULTYPLY_X_5", COIN_MULTYPLY_X_5);
			COIN_MULTYPLY_X_10 = RemoteSettings.GetInt("COIN_MULTYPLY_X_10", COIN_MULTYPLY_X_10);
		}

		Debug.Log("HandleRemoteSettings<");
	}
}
