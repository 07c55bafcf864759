/*
 * Loads scenes additively behind a full-screen fader. Start keeps the fader opaque and loads
 * either the first-start scene, with cloud particles and the loading-progress event, or the
 * starting scene, and then fades in. FadeAndLoadScene fades out and raises BeforeSceneUnload. It
 * then unloads the active scene, waits for a subscriber of SceneLoadingInProgressEvent, loads the
 * new scene additively and makes it active. Finally it raises AfterSceneLoad and fades back in.
 * isFading keeps a second switch from starting while one is running.
 */
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.DesignPatterns;

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// The delegate returns an IEnumerator so the controller can run the subscriber as a coroutine
    /// and wait for it; with several subscribers, invoking it returns only the last one's
    /// enumerator.
    /// </summary>
    public delegate IEnumerator SceneLoadingInProgress(string name);
    public static SceneController Instance { get; private set; }

    public CanvasGroup FaderCanvasGroup;

    public float FadeDuration = 1f;
    public string StartingSceneName = "Menu";
    public string FirstStartSceneName = "LevelScene";

    [NonSerialized] public bool menuLaunchAnim = true;

    private bool isFading;
    private CameraMan cameraMan;

    public event Action<string> BeforeSceneUnload;
    public event Action<string> AfterSceneLoad;
    public event SceneLoadingInProgress SceneLoadingInProgressEvent;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        cameraMan = FindObjectOfType<CameraMan>();
    }

    IEnumerator FirstStartLoading()
    {
        CloudsParticles.Instance.StartParticles();
        yield return StartCoroutine(SceneLoadingInProgressEvent(FirstStartSceneName));
        yield return StartCoroutine(LoadSceneAndSetActive(FirstStartSceneName));
        yield return new WaitForSeconds(0.1f);
        cameraMan.AfterLevelLoad(FirstStartSceneName);
        CloudsParticles.Instance.StopParticles();
    }

    IEnumerator Start()
    {
        FaderCanvasGroup.alpha = 1;
        // The first-start flag is cleared only after the first-start load has finished, so
        // quitting during that load repeats it on the next launch.
        if (SaveManager.Instance.FirstStart)
        {
            yield return StartCoroutine(FirstStartLoading());
            SaveManager.Instance.FirstStart = false;
        }
        else
            yield return StartCoroutine(LoadSceneAndSetActive(StartingSceneName));
        // The fade-in is not awaited, so Start ends while the fader is still clearing.
        StartCoroutine(Fade(0));
    }

    public void FadeAndLoadScene(string sceneName)
    {
        // A request made while a fade runs is dropped, not queued.
        if (!isFading)
        {
            StartCoroutine(FadeAndSwitchScenes(sceneName));
        }
    }


    IEnumerator FadeAndSwitchScenes(string sceneName)
    {
        yield return StartCoroutine(Fade(1f));
        // The switch counts as fading until the new scene has faded in.
        isFading = true;

        var currentScene = SceneManager.GetActiveScene();

        if (BeforeSceneUnload != null)
            BeforeSceneUnload(currentScene.name);

        // The unload is not awaited; the next scene starts loading while the old one is still
        // being removed.
        SceneManager.UnloadSceneAsync(currentScene.buildIndex);

        if (SceneLoadingInProgressEvent != null)
            yield return StartCoroutine(SceneLoadingInProgressEvent(sceneName));

        yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

        if (AfterSceneLoad != null)
            AfterSceneLoad(sceneName);

        yield return StartCoroutine(Fade(0f));
    }

    IEnumerator LoadSceneAndSetActive(string sceneName)
    {
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // The last scene in the manager's list is taken as the new one, relying on an additive
        // load appending it.
        Scene newlyLoadedScene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);

        SceneManager.SetActiveScene(newlyLoadedScene);
    }

    public IEnumerator Fade(float finalAlpha)
    {
        isFading = true;
        // The fader blocks raycasts while it moves, so UI under it takes no clicks mid-fade.
        FaderCanvasGroup.blocksRaycasts = true;

        // The speed is based on the remaining distance, so every fade lasts FadeDuration seconds.
        // For example, alpha 1 to 0 with FadeDuration 1 moves 1 per second, and from 0.5 it moves
        // 0.5 per second, which still takes one second. If the alpha already matches, the loop is
        // skipped.
        float fadeSpeed = Mathf.Abs(FaderCanvasGroup.alpha - finalAlpha) / FadeDuration;
        while (!Mathf.Approximately(FaderCanvasGroup.alpha, finalAlpha))
        {
            FaderCanvasGroup.alpha = Mathf.MoveTowards(FaderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.deltaTime);
            yield return null;
        }

        isFading = false;
        FaderCanvasGroup.blocksRaycasts = false;
    }

    IEnumerator FadingWithWaitCoroutine(float finalAlpha, float duration)
    {
        // Waits the given seconds, then runs a normal fade.
        yield return new WaitForSeconds(duration);
        yield return StartCoroutine(Fade(finalAlpha));
    }

    public void FadingWithWait(float finalAlpha, float duration)
    {
        StartCoroutine(FadingWithWaitCoroutine(finalAlpha, duration));
    }

    private void OnApplicationQuit()
    {
        // Logs a quit event that carries the current level number and chapter number.
        FirebaseAnalytics.LogEvent("App quit",
        "level_name", "level: " + LevelLoader.Instance.LevelNumber + ", chapter: " + SaveManager.Instance.CurrentChapterNum);
    }
}
