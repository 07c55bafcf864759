/*
 * Toggles game sound through SoundManager and shows the matching sprites. The sprites array is
 * expected to hold four entries: indices 0 and 1 are the normal and pressed sprites for sound on,
 * and 2 and 3 are for sound off. Mouse events reach the Button3D press animation only while
 * clickable is set, and only a completed click toggles the sound.
 */
using VoxelBusters.DesignPatterns;
using UI;
using UnityEngine;

namespace Buttons
{
    public class MusicButton : Button3D
    {
        public Sprite[] sprites;

        private void Start()
        {
            UpdateState();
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
                // The toggle comes after the base release, so the new sprites are set on renderers
                // that the release animation is already fading.
                Toggle();
            }
        }

        private void Toggle()
        {
            SoundManager.Instance.SoundOnOff();
            UpdateState();
        }

        private void UpdateState()
        {
            // If no SoundManager exists yet, the sprites keep their scene values.
            if (SoundManager.Instance != null)
            {
                bool enabled = SoundManager.Instance.soundOn;
                normalRenderer.sprite = sprites[enabled ? 0 : 2];
                pressedRenderer.sprite = sprites[enabled ? 1 : 3];
            }
        }
    }
}
