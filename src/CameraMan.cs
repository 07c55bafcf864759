using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the main camera between the menu, a level button, the board and the unlock buttons, and
/// covers or clears the sky around scene changes. Every move takes style.cameraAnimDuration.
/// </summary>
public class CameraMan : MonoBehaviour
{
    public float cameraRate = 1f;

    [SerializeField]
    private Vector3 menuPosition;
    [SerializeField]
    private Vector3 boardPosition;
    [SerializeField]
    private Vector3 noAdsButtonsOffset;
    [SerializeField]
    private float heightOverLevelButton = 3f;

    private IEnumerator move;

    /// <summary>
    /// Flies toward the chosen level button while the clouds cover the sky.
    /// </summary>
    public void BeforeLoadLevel(Transform levelButton)
    {
        MoveTo(levelButton.position + Vector3.up * heightOverLevelButton, null);
        CloudsParticles.Instance.StartParticles();
    }

    /// <summary>
    /// Brings the camera to the board or the menu; the sky clears once it is there.
    /// </summary>
    public void AfterLevelLoad(string sceneName)
    {
        switch (sceneName)
        {
            case Tags.SCENE_GAME:
                MoveTo(boardPosition, CloudsParticles.Instance.StopParticles);
                break;
            case Tags.SCENE_MENU:
                MoveTo(menuPosition, CloudsParticles.Instance.StopParticles);
                break;
        }
    }

    /// <summary>
    /// After a chapter's last level the camera shows that chapter's final view.
    /// </summary>
    public void OnLevelPassed()
    {
        if (LevelLoader.Instance.IsTheFinalOfAChapter)
            MoveTo(LevelLoader.Instance.FinalLevelCameraMoveTo, null);
    }

    /// <summary>
    /// Back to the board under clouds that clear again, which starts the restarted run.
    /// </summary>
    public void OnClickRestart()
    {
        CloudsParticles.Instance.StartParticles();
        MoveTo(boardPosition, CloudsParticles.Instance.StopParticles);
    }

    public void BeforeBackToMenu()
    {
        CloudsParticles.Instance.StartParticles();
    }

    public void TranslateToNoAdsButtons(bool toButtons)
    {
        MoveTo(toButtons ? menuPosition + noAdsButtonsOffset : menuPosition, null);
    }

    private void MoveTo(Vector3 target, Action onArrived)
    {
        if (move != null)
            StopCoroutine(move);
        move = Move(target, onArrived);
        StartCoroutine(move);
    }

    private IEnumerator Move(Vector3 target, Action onArrived)
    {
        Vector3 from = transform.position;
        float duration = Style.Instance.style.cameraAnimDuration;
        float progress = 0;
        while (progress < duration)
        {
            progress += Time.deltaTime;
            transform.position = Vector3.Lerp(from, target, progress / duration);
            yield return null;
        }
        transform.position = target;

        if (onArrived != null)
            onArrived();
    }
}
