/*
 * Opens the app's store page when clicked. Presses animate through Button3D only while clickable
 * is set, and a completed click logs an analytics event and then opens the link from
 * ReleaseManager.
 */
using UI;
using UnityEngine;
using Firebase.Analytics;

namespace Buttons
{
    public class RateButton : Button3D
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

        /// <summary>
        /// Only a press and release on the same collider reaches this handler, so dragging off the
        /// button cancels the link.
        /// </summary>
        private void OnMouseUpAsButton()
        {
            if (clickable)
            {
                base.OnMouseUpAsButton();
                FirebaseAnalytics.LogEvent("Buttons", "Rate_click", "-");
                Application.OpenURL(ReleaseManager.instance.GetAppLink());
            }
        }
    }
}
