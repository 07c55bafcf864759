using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;

/// <summary>
/// Animates a single result star. Show re-enables the Image, fades its alpha along buttonsCurve,
/// scales it along starsInCurve and plays this star's sound clip. Hide fades the alpha to zero and
/// then disables the Image. Both share the animation field, so a new call stops the running one.
/// Start must have cached the RectTransform and Image first.
/// </summary>
public class Star : MonoBehaviour
{
    /// <summary>
    /// Chooses which sound clip plays, so each star in a row can use a different clip.
    /// </summary>
    public AudioClipEnum StarNumber = AudioClipEnum.FirstStar;
    private bool visible = false;
    private RectTransform rectTransform;
    private Image image;

    IEnumerator animation;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        image = GetComponent<Image>();
    }

    public void Show()
    {
        if (animation != null)
            StopCoroutine(animation);

        animation = ShowAnim();

        StartCoroutine(animation);
        // The sound plays on every Show, even when an earlier show animation was interrupted.
        SoundManager.Instance.PlaySound(StarNumber);
    }

    public void Hide()
    {
        if (animation != null)
            StopCoroutine(animation);

        animation = HideAnim();

        // On an inactive object the coroutine cannot start, so the star keeps its current alpha
        // and the Image stays enabled.
        if (isActiveAndEnabled)
            StartCoroutine(animation);
    }

    private IEnumerator ShowAnim()
    {
        image.enabled = true;

        float progress = 0;
        float animScale = 1;
        float inDuration = Style.Instance.style.singleStarAnimDuration;
        Color color = image.color;

        while (progress < inDuration)
        {
            progress += Time.deltaTime;
            float animValue = progress / inDuration;
            // Alpha reads buttonsCurve backwards, from its value at 1 down to its value at 0,
            // while the scale follows starsInCurve forward over the same singleStarAnimDuration.
            color.a = Style.Instance.style.buttonsCurve.Evaluate(1 - animValue);
            image.color = color;
            animScale = Style.Instance.style.starsInCurve.Evaluate(animValue);
            rectTransform.localScale = new Vector3(animScale, animScale, 1);
            yield return null;
        }
    }

    private IEnumerator HideAnim()
    {
        float progress = 0;
        float inDuration = Style.Instance.style.singleStarAnimDuration;
        Color color = image.color;

        while (progress < inDuration)
        {
            progress += Time.deltaTime;
            float animValue = progress / inDuration;
            // Fades linearly from alpha 1, regardless of the alpha left by the show animation.
            color.a = Mathf.Lerp(1, 0, animValue);
            image.color = color;
            yield return null;
        }

        // The Image is disabled only once the fade finishes, and ShowAnim turns it back on.
        image.enabled = false;
    }
}
