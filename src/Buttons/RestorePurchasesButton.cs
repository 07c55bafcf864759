/*
 * Asks PurchaseManager to restore earlier purchases when the button is clicked. Presses animate
 * through Button3D only while clickable is set, and a completed click logs an analytics event
 * before the restore request.
 */
using Firebase.Analytics;

namespace Buttons
{
    public class RestorePurchasesButton : UI.Button3D
    {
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
                FirebaseAnalytics.LogEvent("Buttons", "Restore_purchase_click", "-");
                PurchaseManager.Instance.TryToRestorePurchases();
            }
        }
    }
}
