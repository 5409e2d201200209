/*
 * Holds in-app purchase entry points behind a static Instance. OnInitialized stamps serverDateTime
 * with the current UTC time through GetServerTimeAndCall and then runs CheckSubscription. The
 * receipt checks log that time and switch VIP off in the saved game data. IsInitialized returns
 * true, so every guard on it passes and InitializePurchasing returns after its first log.
 */
using System;
using UnityEngine;
using NSGameData;
    
public class IAPManager : MonoBehaviour
{    
    public static IAPManager Instance { get; private set; }
    
    /// <summary>
    /// Callback for the pending purchase. PurchaseFailed reports false to it and then clears it, so
    /// each callback hears of a failure at most once.
    /// </summary>
    private Action<bool> purchaseCallback;
    
    private DateTime serverDateTime;

    private void Awake()
    {   
        // Only the first instance becomes Instance. Later ones keep the existing reference but
        // still run InitializePurchasing.
        if(Instance == null)
        {
            Instance = this;
        }
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Try init buy items");
        
        // If we have already initialized the extension and catalog
        if (IsInitialized())
        {
            // ... we are done here.
            Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Already initialized");
            return;
        }  
        
        // begin init.
        Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Start init buy items");

    }



    private bool IsInitialized()
    {
        return true;
    }


    public void BuyProduct()
    {
    }


    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases started ...");
        }
        // Otherwise ...
        else
        {
            Debug.Log("<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized()
    {
        GetServerTimeAndCall(()=>
        {
            CheckSubscription();
        });
    }


    public void OnInitializeFailed()
    {
    }


    public void GetServerTimeAndCall(Action callback)
    {
        // DateTime.UtcNow is used as the server time, and the callback runs synchronously before
        // this method returns. A null callback is skipped.
        serverDateTime = DateTime.UtcNow;
        if(callback != null)
        {
            callback();
        }
    }


    public void CheckSubscription()
    {
        if (!IsInitialized())
        {
            Debug.Log("<color=orange>[IAPManager::CheckSubscription]</color> IAP Not initialized.");
            return;
        }
    }


    private void CheckGoogleSubscription()
    {
    }
    

    private void CheckAppleSubscription()
    {
    }


    private void CheckGoogleReceipts()
    {
        Debug.Log("<color=orange>[IAPManager::CheckGoogleReceipts]</color> Checking google receipts");

        DisableVip();
    }


    private void CheckAppleReceipts()
    {
        // serverDateTime holds its default value until GetServerTimeAndCall has run.
        Debug.Log("<color=orange>[IAPManager::CheckAppleReceipts]</color> Checking apple receipts " + "Date now: " + serverDateTime.ToString());

        DisableVip();
    }
    

    private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        return false;
    }
    

    private void DisableVip()
    {
        NSGameData.GameData.Instance.VipOff();
        NSGameData.GameData.Instance.Save();
    }


    private static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
    {
    }


    private static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
    {
    }


    private void PurchaseFailed(string itemId, string failString)
    {
        Debug.Log("<color=orange>[IAPManager::PurchaseFailed]</color> Purchase failed: " + failString);


        if (purchaseCallback != null)
        {
            purchaseCallback(false);
            purchaseCallback = null;
        }
    }

    public string GetPriceProduct()
    {
        return null;
    }
}
