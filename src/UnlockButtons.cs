/*
 * Builds the row of chapter-unlock buttons and handles the one the player chooses. Start creates
 * buttonsCount purchase buttons side by side under a container and prices each one from the
 * purchase manager's local prices, or from fallback prices. It then shifts the container to centre
 * the row. When unlockForFree is set, one extra last button unlocks through ads. UnlockAllChapters
 * takes a button index, hides the buttons and either unlocks through the chapters script or,
 * without one, records a purchase and moves the camera.
 */
using Firebase.Analytics;
using SmartLocalization;
using Stores;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class UnlockButtons : MonoBehaviour
{
    public bool unlockForFree = false;
    [SerializeField] public Chapters chaptersScript;
    [SerializeField] private Buttons.NoAdsButton noAdsButton;
    [SerializeField] private UnlockPurchaseButton payButtonPrefab;
    [SerializeField] private Transform payButtonContainer;
    [SerializeField] private LocalizedTextMesh unlockDescription;
    public int buttonsCount = 4;
    [SerializeField] private float spaceBetweenButtons = 0.75f;

    void Start ()
    {
        UnlockPurchaseButton newButton;
        Vector3 newButtonPosition = Vector3.zero;

        if (unlockForFree)
        {
            // The count is raised once at Start, so the added button takes the last index, which
            // IsAdsUnlockButton checks for.
            buttonsCount++;
        }

        //init buttons with purchase prices
        string[] localPrices = PurchaseManager.Instance.prices;
        string currency = PurchaseManager.Instance.currency;
        bool purchaseManagerInitialized = PurchaseManager.Instance.IsInitialized();

        for (int i = 0; i < buttonsCount; i++)
        {
            newButtonPosition.x = i * spaceBetweenButtons;
            newButton = Instantiate(payButtonPrefab, payButtonContainer.position + newButtonPosition,
                payButtonPrefab.transform.rotation, payButtonContainer);
            // The ads button is priced "0"; each paid index needs an entry in dummyNCPrices.
            string price = IsAdsUnlockButton(i) ? "0" : PurchaseManager.Instance.dummyNCPrices[i];
            //если InAppPurchaseManager проинициализирован
            if (purchaseManagerInitialized && localPrices != null && i < localPrices.Length)
                price = localPrices[i];
            newButton.SetPurchaseData(i, price, currency);
            newButton.unlockButtonsScript = this;
        }

        //move buttons center
        float firstXPos = -((spaceBetweenButtons * (buttonsCount - 1)) / 2.0f);
        payButtonContainer.Translate(firstXPos, 0, 0);
    }

    public bool IsAdsUnlockButton(int buttonIndex)
    {
        // Only the last index is the ads button, and only when unlockForFree is set.
        return unlockForFree && buttonIndex == (buttonsCount - 1);
    }

    public void UnlockAllChapters(int purchaseNumber)
    {
        Debug.Log("purchaseNumber = " + purchaseNumber);
        bool free = IsAdsUnlockButton(purchaseNumber);
        UnlockType unlockType = (free) ? UnlockType.Advertises : UnlockType.Purchase;
        // An ads unlock shows a fixed "OK", and a purchase shows the localized "Thanks".
        unlockDescription.ChangeText(free ? "OK" : LanguageManager.Instance.GetTextValue("Thanks"));
        HideUnlockContainer();

        if (chaptersScript != null)
        {
            chaptersScript.UnlockAllChapters(unlockType);
            // After an ads unlock the no-ads button is made visible and enabled.
            if (noAdsButton != null && unlockType == UnlockType.Advertises)
            {
                noAdsButton.gameObject.SetActive(true);
                noAdsButton.Enable();
            }
        }
        else
        {
            // Without a chapters script the unlock type is stored as Purchase whatever the index,
            // and the no-ads button is hidden.
            SaveManager.Instance.unlockType = UnlockType.Purchase;
            Camera.main.GetComponent<CameraMan>().TranslateToNoAdsButtons(false);

            if (noAdsButton != null)
                noAdsButton.gameObject.SetActive(false);
        }
    }

    public void HideUnlockContainer()
    {
        //выключаем коллайдеры кнопок разлочек
        var colliders = GetComponentsInChildren<Collider>();
        // The colliders are disabled before the hide animation so the buttons can't be pressed
        // again while it plays.
        foreach (var collider in colliders)
            collider.enabled = false;
        Utilits.AnimUtils.Instance.StartHide(transform);
    }

    public void ShowUnlockContainer()
    {
        // The object is activated first because GetComponentsInChildren skips inactive objects, so
        // the colliders would otherwise not be found.
        gameObject.SetActive(true);

        //включаем коллайдеры кнопок разлочек
        var colliders = GetComponentsInChildren<Collider>();
        foreach (var collider in colliders)
            collider.enabled = true;
        Utilits.AnimUtils.Instance.StartShow(transform);
    }
}
