using UnityEngine;

namespace Stores
{
    /// <summary>
    /// One button of the unlock row: shows its price and, on a tap, buys its product, or unlocks at
    /// once when it is the free button.
    /// </summary>
    public class UnlockPurchaseButton : UI.Button3D
    {
        [System.NonSerialized]
        public UnlockButtons unlockButtonsScript;

        [SerializeField]
        private TextMesh priceText;

        private int purchaseIndex;

        public void SetPurchaseData(int index, string price, string currency)
        {
            purchaseIndex = index;
            priceText.text = string.IsNullOrEmpty(currency) ? price : price + " " + currency;
        }

        private void OnMouseDown()
        {
            if (clickable)
            {
                base.OnMouseDown();
            }
        }

        private void OnMouseUp()
        {
            if (clickable)
            {
                base.OnMouseUp();
            }
        }

        private void OnMouseUpAsButton()
        {
            if (clickable)
            {
                base.OnMouseUpAsButton();
                if (unlockButtonsScript.IsAdsUnlockButton(purchaseIndex))
                    unlockButtonsScript.UnlockAllChapters(purchaseIndex);
                else
                    PurchaseManager.Instance.BuyProduct(purchaseIndex, unlockButtonsScript);
            }
        }
    }
}
