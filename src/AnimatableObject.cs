/*
 * Fades and slides a sprite or text mesh in or out of view. Awake records the starting alpha and
 * world position, and each Show or Hide call runs a coroutine that moves color and vertical
 * position along a curve from the shared Style, measured against those recorded values.
 * InitBeforeShow zeroes the sprite's alpha so that a following Show starts from invisible. Show
 * and Hide do nothing while the object is inactive in the hierarchy, because Unity cannot start a
 * coroutine there.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class AnimatableObject : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private TextMesh textMesh;
    /// <summary>
    /// Taken from the sprite if there is one, otherwise from the text mesh; every Show fades back
    /// to this alpha.
    /// </summary>
    private float originalAlpha;
    /// <summary>
    /// Captured once in Awake. Both slide targets are offsets from this y, so moving the object
    /// after Awake changes where Show and Hide move it.
    /// </summary>
    private Vector3 originalPos;

    private void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
            originalAlpha = spriteRenderer.color.a;
        else if (textMesh != null)
            originalAlpha = textMesh.color.a;
        originalPos = transform.position;
    }

    public void Hide()
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(MakeVisible(false));
    }

    public void Show()
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(MakeVisible(true));
    }

    public void InitBeforeShow()
    {
        if (spriteRenderer != null)
        {
            var color = spriteRenderer.color;
            color.a = 0;
            spriteRenderer.color = color;
        }
    }

    /// <summary>
    /// Renderers are switched on before a fade in and off only after a fade out ends, so the object
    /// stays drawn for the whole animation.
    /// </summary>
    private IEnumerator MakeVisible(bool visible)
    {
        if (visible)
        {
            if (spriteRenderer != null)
                spriteRenderer.enabled = true;

            if (textMesh != null)
                textMesh.GetComponent<MeshRenderer>().enabled = true;
        }

        var time = 0f;
        // The loop below ends only when the curve value reaches 1, so the curve decides when it
        // stops; a curve that reaches 1 at input 1 gives about 0.8 s.
        var duration = .8f;
        var newAlpha = visible ? originalAlpha : 0;
        var curve = visible ? Style.Instance.style.showCurve : Style.Instance.style.hideCurve;
        var transparent = new Color(0f, 0f, 0f, 0f);

        var colorOld = Color.black;
        var color = Color.black;

        var positionStart = transform.position;
        var positionFinish = transform.position;
        // With originalPos.y = 2, Show moves from y 1.5 up to 2 and Hide moves from the current y
        // up to 2.5; x and z stay where they are.
        if (visible)
        {
            positionStart.y = originalPos.y - .5f;
            positionFinish.y = originalPos.y;
        }
        else
        {
            positionFinish.y = originalPos.y + .5f;
        }

        if (spriteRenderer != null)
        {
            newAlpha = visible ? originalAlpha : 0;
            // A sprite being shown starts from transparent black, so its RGB also rises from
            // black. A text mesh keeps its current color and only its alpha changes.
            colorOld = visible ? transparent : spriteRenderer.color;
            color = spriteRenderer.color;
            color.a = visible ? newAlpha : 0;
        }
        else if (textMesh != null)
        {
            colorOld = textMesh.color;
            color = textMesh.color;
            color.a = newAlpha;
        }

        var value = 0f;
        while (value < 1)
        {
            time += Time.smoothDeltaTime;
            value = curve.Evaluate(time / duration);

            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.Lerp(colorOld, color, value);
            }

            if (textMesh != null)
            {
                textMesh.color = Color.Lerp(colorOld, color, value);
            }

            transform.position = Vector3.Lerp(positionStart, positionFinish, value);
            yield return null;
        }
        if (!visible)
        {
            if (spriteRenderer != null)
                spriteRenderer.enabled = false;
            if (textMesh != null)
                textMesh.GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
