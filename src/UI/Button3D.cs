using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

namespace UI
{
    /// <summary>
    /// Abstract base for sprite buttons that are clicked through Unity's OnMouse events. Awake
    /// caches the SpriteRenderer on this object as the normal sprite, child 0's SpriteRenderer as
    /// the pressed sprite, and the rest position. Press and release run Transaction, while
    /// ShowButton and HideButton run MakeVisible. All of them share one animation field, so
    /// starting any of them cancels the one in progress. The shown subclasses forward mouse events
    /// to these handlers only while clickable is set, and HideButton clears that flag.
    /// </summary>
    public abstract class Button3D : MonoBehaviour
    {
        /// <summary>
        /// Set by ShowButton and cleared by HideButton. The shown subclasses check it before
        /// forwarding each mouse event.
        /// </summary>
        public bool clickable = true;

        /// <summary>
        /// Pause before each visibility fade begins.
        /// </summary>
        private float delayVisibilityChange = 0;

        [System.NonSerialized]
        public SpriteRenderer normalRenderer;
        [System.NonSerialized]
        public SpriteRenderer pressedRenderer;

        private IEnumerator animation;
        private Vector3 originalPos;

        public virtual void Awake()
        {
            normalRenderer = GetComponent<SpriteRenderer>();
            pressedRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            originalPos = transform.localPosition;
        }

        /// <summary>
        /// The pressed renderer is enabled before animating so its alpha can rise.
        /// Transaction(false) disables it again when the release ends.
        /// </summary>
        protected virtual void OnMouseDown()
        {
            if (PowerManager.Instance != null)
                PowerManager.Instance.Action();

            if (animation != null)
                StopCoroutine(animation);

            pressedRenderer.enabled = true;
            animation = Transaction(true);
            StartCoroutine(animation);
        }

        protected virtual void OnMouseUp()
        {
            if (animation != null)
                StopCoroutine(animation);

            animation = Transaction(false);
            StartCoroutine(animation);
        }

        protected virtual void OnMouseUpAsButton()
        {
        }

        /// <summary>
        /// Game start hides the button, and game over shows it again through ShowButton.
        /// </summary>
        public virtual void OnGameStart()
        {
            HideButton();
        }

        public virtual void OnGameOver()
        {
            ShowButton();
        }

        public void OnGameRestart()
        {
        }

        /// <summary>
        /// Both renderers are enabled before the fade so they can be seen. Clickable is set at
        /// once, not when the fade ends.
        /// </summary>
        public void ShowButton()
        {
            normalRenderer.enabled = true;
            pressedRenderer.enabled = true;
            if (animation != null)
                StopCoroutine(animation);
            animation = MakeVisible(true);
            StartCoroutine(animation);
            clickable = true;
        }

        protected void HideButton()
        {
            if (animation != null)
                StopCoroutine(animation);
            animation = MakeVisible(false);
            StartCoroutine(animation);
            clickable = false;
        }

        /// <summary>
        /// Each fade takes a fixed 2 s. Fading in runs the normal sprite from transparent to
        /// button3DNormal's alpha and keeps the pressed sprite at alpha 0. Fading out runs both
        /// sprites from their current colours to alpha 0 and then disables them.
        /// </summary>
        IEnumerator MakeVisible(bool visible)
        {
            yield return new WaitForSeconds(delayVisibilityChange);
            float time = 0;
            float duration = 2;
            float newAlpha = visible ? Style.Instance.style.button3DNormal.a : 0;
            Color transparent = new Color(0, 0, 0, 0);

            Color colornOld = normalRenderer.color;
            Color colorpOld = pressedRenderer.color;
            Color colorn = normalRenderer.color;
            Color colorp = pressedRenderer.color;
            colorn.a = newAlpha;
            colorp.a = 0;

            if (visible)
            {
                colornOld = transparent;
                colorpOld = transparent;
            }

            gameObject.SetActive(true);
            while (time < duration)
            {
                time += Time.smoothDeltaTime;
                normalRenderer.color = Color.Lerp(colornOld, colorn, time / duration);
                pressedRenderer.color = Color.Lerp(colorpOld, colorp, time / duration);
                yield return null;
            }
            if (!visible)
            {
                normalRenderer.enabled = false;
                pressedRenderer.enabled = false;

            }

        }

        IEnumerator Transaction(bool direction)
        {
            //direction: 1 - down to pressed state, 0 - up to unpressed
            float time = direction ? 0 : 1;
            Color transparent = new Color(0, 0, 0, 0);
            Vector3 newPos = originalPos;
            // The pressed position sits deltaPress below the rest position on local Y.
            newPos.y -= Style.Instance.style.deltaPress;
            float value = 0;
            // Pressing advances time from 0 to 1, and releasing advances it from 1 to 2, both
            // through buttonsCurve over buttonsAnimDuration seconds each. A release always starts
            // at 1.
            while (direction && time < 1 || !direction && time < 2)
            {
                time += Time.smoothDeltaTime / Style.Instance.style.buttonsAnimDuration;
                value = Style.Instance.style.buttonsCurve.Evaluate(time);

                normalRenderer.color = Color.Lerp(transparent, Style.Instance.style.button3DNormal, value);
                pressedRenderer.color = Color.Lerp(transparent, Style.Instance.style.button3DPressed, 1 - value);
                // A curve value of 0 gives the pressed look: only the pressed sprite shows, and
                // the button sits deltaPress lower. A value of 1 gives the normal sprite at the
                // rest position.
                transform.localPosition = Vector3.Lerp(originalPos, newPos, 1 - value);
                yield return null;
            }
            if (!direction)
            {
                pressedRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Stops the current animation where it is, without resetting colours, position or renderer
        /// state.
        /// </summary>
        public void TerminateAnimation()
        {
            if (animation != null)
                StopCoroutine(animation);
        }
    }
}
