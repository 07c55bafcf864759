/*
 * Throttles the frame rate to save power. Action sets 60 fps and restarts a three-second coroutine
 * that drops the rate to 30 through Idle, while PermanentAction holds 60 fps with no timer. Start
 * calls Action once and subscribes it to the scene controller's load and unload events, so each
 * scene change brings back the full rate for a while.
 */
using System;
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class PowerManager : SingletonPattern<PowerManager>
{
    private IEnumerator delayBeforeIdle;
    private bool isInIdle = true;

    private void Start()
    {
        Action();
        if (SceneController.Instance)
            SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
        if (SceneController.Instance)
            SceneController.Instance.BeforeSceneUnload += AfterSceneLoad;
    }

    private void AfterSceneLoad(string sceneName)
    {
        Action();
    }

    public void OnGameEnd()
    {
        PermanentAction();
    }

    public void Action()
    {
        Application.targetFrameRate = 60;
        isInIdle = false;

        // Stopping the previous countdown first means repeated calls keep moving the drop to idle
        // three seconds past the latest call.
        if (delayBeforeIdle != null)
            StopCoroutine(delayBeforeIdle);
        delayBeforeIdle = DelayBeforeSetToIdle();
        StartCoroutine(delayBeforeIdle);
    }

    public void PermanentAction()
    {
        Application.targetFrameRate = 60;
        isInIdle = false;

        if (delayBeforeIdle != null)
            StopCoroutine(delayBeforeIdle);
    }

    public void Idle()
    {
        Application.targetFrameRate = 30;
        isInIdle = true;
    }

    public void DeepIdle()
    {
        // DeepIdle is not reached by the timer; only a direct call lowers the rate to 15.
        Application.targetFrameRate = 15;
        isInIdle = true;
    }

    private IEnumerator DelayBeforeSetToIdle()
    {
        yield return new WaitForSeconds(3);
        Idle();
    }
}
