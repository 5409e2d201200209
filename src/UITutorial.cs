/*
 * Static tutorial overlay backed by the last awakened instance: ShowAt places the tint at a world
 * point's screen position and freezes time, Unfreeze restores time and hides it, Pause hides it
 * and sets a flag.
 */
using UnityEngine;

public class UITutorial : MonoBehaviour
{
	private static UITutorial _instance;
	[SerializeField] private GameObject tint;
	
	public static bool Active { get { return _instance.tint.activeSelf; } }

	private void Awake()
	{
		_instance = this;
		tint.SetActive( false);
	}

	public static void ShowAt(Vector3 worldPos)
	{
		_instance.tint.SetActive(true);
		_instance.tint.transform.position = CamMode.ActiveCamera.WorldToScreenPoint(worldPos);
		Time.timeScale = 0;
	}

	internal static void Unfreeze()
	{
		Time.timeScale = 1;
		_instance.tint.SetActive( false);
	}

	public static bool pause;

	internal static void Pause()
	{
		pause = true;
		_instance.tint.SetActive(false);
	}
}
