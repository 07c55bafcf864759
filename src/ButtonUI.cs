/*
 * Drives a UI button built from two Images: the normal one on this object and a pressed overlay on
 * child 0. Pointer down enables the overlay and animates toward the pressed look. Pointer up, or
 * exit while held, animates back and then disables the overlay. Start must run first to cache the
 * components and the original scale and colour. Both directions share the animation field, so each
 * new transition cancels the previous one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ButtonUI : MonoBehaviour, IControl
{
    private CanvasRenderer canvasRenderer;
    private RectTransform rectTransform;
    private IEnumerator animation;
    /// <summary>
    /// Set on pointer down and cleared on up or exit, so only the first of those two events after a
    /// press starts the release animation.
    /// </summary>
    private bool hold = false;
    private Vector3 stockSize;
    private Image normal, pressed;
    private Color normalStockColor;

    void Start()
    {
        canvasRenderer = GetComponent<CanvasRenderer>();
        rectTransform = GetComponent<RectTransform>();
        stockSize = rectTransform.localScale;
        normal = GetComponent<Image>();
        pressed = transform.GetChild(0).GetComponent<Image>();
        normalStockColor = normal.color;
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(PowerManager.Instance != null)
            PowerManager.Instance.Action();

        hold = true;
        if (animation != null)
            StopCoroutine(animation);

        animation = Transaction(true);
        pressed.enabled = true;
        StartCoroutine(animation);
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Leaving the button while holding it releases it visually. Clearing hold afterwards makes
        // the later pointer up do nothing.
        if (hold)
            StartOutAnimation();

        hold = false;
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (hold)
            StartOutAnimation();

        hold = false;
    }

    public void StartOutAnimation()
    {
        if (animation != null)
            StopCoroutine(animation);

        animation = Transaction(false);
        StartCoroutine(animation);
    }

    private IEnumerator Transaction(bool direction)
    {
        //direction: 1 - down to pressed state, 0 - up to unpressed
        float time = direction ? 0 : 1;
        Color transparent = normal.color;
        transparent.a = 0;
        Color normalColor = normal.color;
        Color pressedColor = pressed.color;

        float value = 0;
        // Pressing advances time from 0 to 1, and releasing advances it from 1 to 2. Both halves
        // come from one buttonsCurve. A release always restarts at time 1, so a press cut short
        // jumps to the curve's value at 1 before easing back.
        while (direction && time < 1 || !direction && time < 2)
        {
            // Each half lasts buttonsAnimDuration seconds. For example, at 0.2 s a 60 fps frame
            // advances time by about 0.083.
            time += Time.smoothDeltaTime / Style.Instance.style.buttonsAnimDuration;
            value = Style.Instance.style.buttonsCurve.Evaluate(time);

            // A curve value of 1 gives the resting look: full normal alpha, no overlay and the
            // stock scale. A value of 0 gives the pressed look: normal hidden, overlay at
            // buttonPressed alpha and the scale multiplied by pressedScale.
            normalColor.a = Mathf.Lerp(0, normalStockColor.a, value);
            normal.color = normalColor;
            pressedColor.a = Mathf.Lerp(0, Style.Instance.style.buttonPressed.a, 1 - value);
            pressed.color = pressedColor;
            rectTransform.localScale = Vector3.Lerp(stockSize * Style.Instance.style.pressedScale, stockSize, value);
            yield return null;
        }
        // The overlay is disabled only after a release finishes, so it stays visible while the
        // button is pressed.
        if (!direction)
        {
            pressed.enabled = false;
        }
    }
}
