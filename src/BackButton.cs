/*
 * Fades this UI element's CanvasRenderer alpha in and out in response to GameManager events. It
 * starts fully transparent and fades in once the camera animation duration has passed. A restart
 * fades it in, and a win or a loss fades it out. Show and Hide both go through StopOldAndStartNew,
 * so only one fade runs at a time, and the alpha is never driven by two coroutines at once.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class BackButton : MonoBehaviour
{
    private IEnumerator animation;
    private CanvasRenderer canvasRenderer;

    void Start()
    {
        // Subscriptions are removed in OnDestroy, which keeps the GameManager from calling back
        // into a destroyed object.
        GameManager.Instance.RestartEvent += Show;
        GameManager.Instance.GameWinEvent += Hide;
        GameManager.Instance.GameLooseEvent += Hide;

        canvasRenderer = GetComponent<CanvasRenderer>();

        canvasRenderer.SetAlpha(0);
        Invoke("Show", Style.Instance.style.cameraAnimDuration);
    }

    void OnDestroy()
    {
        GameManager.Instance.RestartEvent -= Show;
        GameManager.Instance.GameWinEvent -= Hide;
        GameManager.Instance.GameLooseEvent -= Hide;
    }

    public void Show()
    {
        StopOldAndStartNew(Show(true));
    }

    public void Hide()
    {
        StopOldAndStartNew(Show(false));
    }

    /// <summary>
    /// Stops the running fade before starting the new one, so a Hide issued mid fade-in takes over
    /// from that frame.
    /// </summary>
    private void StopOldAndStartNew(IEnumerator coroutine)
    {
        if (animation != null)
            StopCoroutine(animation);

        animation = coroutine;

        StartCoroutine(animation);
    }

    private IEnumerator Show(bool direction)
    {
        float progress = 0;
        while (progress < Style.Instance.style.cameraAnimDuration)
        {
            progress += Time.smoothDeltaTime;
            // The fade length matches cameraAnimDuration. For example, with a duration of 0.5 s, a
            // 0.25 s elapsed time gives an alpha of 0.5 when showing and 0.5 when hiding.
            float animValue = progress / Style.Instance.style.cameraAnimDuration;
            canvasRenderer.SetAlpha(direction ? animValue : 1 - animValue);
            yield return null;
        }
    }
}
