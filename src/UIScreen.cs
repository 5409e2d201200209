/*
 * Base class for stacked screens: Awake hides the root view, On shows it, fires the show event and
 * triggers the show animation, Off fires the hide event and triggers hide before hiding the root,
 * and OffNow only hides the root with no events. Subclasses hook in through OnAwake, OnStart and
 * the On/Off overrides.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIScreen : MonoBehaviour
{
	[SerializeField] protected EUIType screenType = EUIType.Undefined;
	[SerializeField] private GameObject rootView = null;
	[SerializeField] private UnityEvent hideBegin = null;
	[SerializeField] private UnityEvent showBegin = null;
	[SerializeField] private Animator animatorUI = null;

	public EUIType ScreenType { get => screenType; }

	protected virtual void Awake()
	{
		rootView.SetActive(false);
		OnAwake();
	}

	protected virtual void OnAwake() { }

	protected virtual void Start()
    {
		OnStart();
	}

	protected virtual void OnStart() { }

	public virtual void On()
	{
		rootView.SetActive(true);
		OnUpdateStart();
        if (animatorUI)
        {
			animatorUI.SetTrigger(show_id);
			// Updating the animator with this frame's delta applies the show trigger at once
			// instead of on the next frame.
			animatorUI.Update(Time.deltaTime);
		}
	}

	public virtual void Off()
	{
		OnOffStart();
		if (animatorUI)
		{
			animatorUI.SetTrigger(hide_id);
		}
		rootView.SetActive(false);
	}

	public virtual void OffNow()
	{
		rootView.SetActive(false);
	}

	public virtual void Return()
	{
		// Goes through the controller, so it pops whichever screen is on top, not necessarily this
		// one.
		UIController.Return();
	}

	protected virtual void OnOffStart()
    {
		Debug.Log("Call on hide...");
		hideBegin.Invoke();
	}

	protected virtual void OnUpdateStart()
    {
		showBegin.Invoke();
	}

	static int show_id = Animator.StringToHash("show");
	static int hide_id = Animator.StringToHash("hide");
}
