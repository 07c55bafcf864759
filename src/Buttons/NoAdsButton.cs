/*
 * Toggles the unlock-options panel when the no-ads button is clicked. Each click logs an analytics
 * event, shows or hides the UnlockButtons container, and moves the camera to match. Mouse events
 * pass to the Button3D press animation only while clickable. Enable and Disable switch the
 * button's visibility together with its collider, so a hidden button also stops receiving clicks.
 */
using Firebase.Analytics;
using UI;
using UnityEngine;

namespace Buttons
{
    public class NoAdsButton : Button3D
    {

        [SerializeField]
        private UnlockButtons unlockButtons;

        private bool unlockButtonsVisible;
        private CameraMan cameraMan;
        private AnimatableObject animObj;

        private void Awake()
        {
            // Calls the Button3D Awake so the renderers and the rest position are cached before
            // any mouse event arrives.
            base.Awake();
        }

        private void Start()
        {
            cameraMan = Camera.main.GetComponent<CameraMan>();
            animObj = GetComponent<AnimatableObject>();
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
                FirebaseAnalytics.LogEvent("Buttons", "No_ads_click", "-");

                // The visible flag starts false, so the first click shows the panel, and later
                // clicks alternate between hiding and showing it.
                unlockButtonsVisible = !unlockButtonsVisible;
                if (unlockButtonsVisible)
                    unlockButtons.ShowUnlockContainer();

                else
                    unlockButtons.HideUnlockContainer();

                // The camera receives the same flag, so its position tracks whether the panel is
                // open.
                cameraMan.TranslateToNoAdsButtons(unlockButtonsVisible);
            }
        }

        public void Enable()
        {
            ShowButton();
            GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Hiding goes through AnimatableObject, unlike Enable, which uses the Button3D fade-in.
        /// </summary>
        public void Disable()
        {
            GetComponent<AnimatableObject>().Hide();
            GetComponent<Collider>().enabled = false;
        }

    }
}
