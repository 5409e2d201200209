/*
 * Consent screen with pages switched by type: Awake hides every page body, indexes it by type and
 * loads both toggles from saved data. StartHello saves the toggle choices; with both on, the
 * screen closes and the consent event fires, otherwise the warning page opens, from which
 * WarningPass closes the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UiScreenHello : UIScreen
{
    [SerializeField] private HelloPage[] pages;
    [SerializeField] private Toggle analyticsToggle;
    [SerializeField] private Toggle advertisingToggle;

    private PageType currentPage = PageType.Welcome;
    public PageType CurrentPage => currentPage;

    /// <summary>
    /// Static, so listeners subscribe without a screen instance; raised each time the dialog
    /// finishes.
    /// </summary>
    public static Action OnConsentDialogShownEvent;
    
    private Dictionary<PageType, GameObject> pagesDict = new Dictionary<PageType, GameObject>();

    protected override void OnAwake()
    {
        foreach (var p in pages)
        {
            p.body.SetActive(false);
            // Each page type may appear once, since Dictionary.Add throws on a duplicate key.
            pagesDict.Add(p.type, p.body);
        }

        analyticsToggle.isOn = NSGameData.GameData.Instance.AnaliticsAllowed;
        advertisingToggle.isOn = NSGameData.GameData.Instance.AdsAllowed;
    }

    public void ShowCanvas(PageType type)
    {
        // The current and target types must both have a page, or the dictionary indexer throws;
        // currentPage starts as Welcome.
        pagesDict[currentPage].SetActive(false);
        currentPage = type;
        pagesDict[currentPage].SetActive(true);
        
        //update text according to localisation
        foreach (var tr in GetComponentsInChildren<TextReplacer>(true))
        {
            tr.Force();
        }
    }

    public void StartHello()
    {
        NSGameData.GameData.Instance.AnaliticsAllowed = analyticsToggle.isOn;
        NSGameData.GameData.Instance.AdsAllowed = advertisingToggle.isOn;

        NSGameData.GameData.Instance.Save();
        if(analyticsToggle.isOn && advertisingToggle.isOn)
        {
            Debug.Log("GDPR ANALYTICS AND ADVERTISING ENABLED");
            HelloFinish();
        }   
        else
        { 
            Debug.Log("GDPR ANALYTICS OR ADVERTISING DISABLED");
            WarningCanvOn();
        }
    }

    public void WarningPass()
    {
        Debug.Log("IGNORE GDPR WARNING");
        HelloFinish();
    }

    private void HelloFinish()
    {
        // The top screen is popped before the event fires, so listeners see the stack after the
        // dialog is gone.
        Return();

        OnConsentDialogShownEvent?.Invoke();
    }

    public void DescriptionCanvOn()
    {
        ShowCanvas(PageType.Description);
    }

    public void SelectCanvOn()
    {
        ShowCanvas(PageType.Select);
    }

    public void WarningCanvOn()
    {
        ShowCanvas(PageType.Warning);
    }

    public void BeginOn()
    {
    }

    [Serializable]
    public class HelloPage
    {
        public PageType type;
        public GameObject body;
    }

    [Serializable]
    public enum PageType
    {
        Welcome = 0,
        Description = 1,
        Select = 2,
        Warning = 3
    }
}
