using Billing;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Sells the chapter unlock through the store: one product per paid unlock button, the store's
/// prices once it has answered, the purchase itself and the restore of earlier purchases.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    public static PurchaseManager Instance;

    public string[] productIds = { "unlock_chapters_1", "unlock_chapters_2", "unlock_chapters_3", "unlock_chapters_4" };
    /// <summary>
    /// Shown on the paid buttons until the store has given its prices; one per paid button.
    /// </summary>
    public string[] dummyNCPrices = { "0.99", "1.99", "2.99", "4.99" };
    [System.NonSerialized]
    public string[] prices;
    [System.NonSerialized]
    public string currency;

    private bool initialized;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        BillingService.RequestProducts(productIds, OnPricesReceived);
    }

    private void OnPricesReceived(string[] storePrices, string storeCurrency)
    {
        // Without an answer from the store the buttons keep the dummy prices.
        if (storePrices == null)
            return;

        prices = storePrices;
        currency = storeCurrency;
        initialized = true;
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    /// <summary>
    /// Asks the store to buy a paid button's product; once it is paid every chapter opens.
    /// </summary>
    public void BuyProduct(int index, UnlockButtons unlockButtons)
    {
        BillingService.Buy(productIds[index], paid =>
        {
            if (paid)
            {
                FirebaseAnalytics.LogEvent("Purchases", "purchase_number", index.ToString());
                OnPurchased(index, unlockButtons);
            }
        });
    }

    /// <summary>
    /// Applies the first of this game's products that the store restores.
    /// </summary>
    public void TryToRestorePurchases()
    {
        BillingService.RestorePurchases(restored =>
        {
            foreach (string productId in restored)
            {
                int index = System.Array.IndexOf(productIds, productId);
                if (index >= 0)
                {
                    OnPurchased(index, FindObjectOfType<UnlockButtons>());
                    return;
                }
            }
        });
    }

    private void OnPurchased(int index, UnlockButtons unlockButtons)
    {
        // The unlock buttons are away once the chapters were opened another way.
        if (unlockButtons != null)
            unlockButtons.UnlockAllChapters(index);
        else
            SaveManager.Instance.unlockType = UnlockType.Purchase;

        AdManager.Instance.OnPurchaseFinished();
    }
}
