/*
 * Runs the first-level tutorial, which makes one board piece pulse until water is connected. The
 * Tutorial flag is stored in PlayerPrefs and reads true until something writes 0, so a fresh
 * install starts with it on. Start subscribes to the cloud and connection events only on level 0
 * of chapter 0 while the flag is set. Clearing the sky adds a pulse animator to the shape at cell
 * aqueductIndex, if needed, and starts it. Connecting water stops that pulse and clears the flag,
 * so later sessions skip the tutorial.
 */
using System;
using UnityEngine;
using UI;
using Board.Shapes;
using Board;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    int aqueductIndex = 21;
    public event Action<GameObject> StartPulse;
    public event Action<GameObject> StopPulse;

    public bool Tutorial
    {
        get { return PlayerPrefs.GetInt(Tags.TUTORIAL, 1) == 1; }
        set
        {
            if (value)
                PlayerPrefs.SetInt(Tags.TUTORIAL, 1);
            else
                PlayerPrefs.SetInt(Tags.TUTORIAL, 0);
        }
    }

    void Start()
	{
        if (LevelLoader.Instance.LevelNumber == 0 && SaveManager.Instance.CurrentChapterNum == 0 && Tutorial)
        {
            CloudsParticles.Instance.SkyBecomeClear += OnSkyBecomeClear;
            ConnectionManager.Instance.FinishRotateEvent += OnFinishRotateEvent;
            ConnectionManager.Instance.WaterConnected += OnWaterConnected;
        }
    }

    void OnDisable()
    {
        // Singletons can be destroyed before this object, so each one is checked before
        // unsubscribing.
        if (CloudsParticles.Instance != null)
            CloudsParticles.Instance.SkyBecomeClear -= OnSkyBecomeClear;

        if (ConnectionManager.Instance != null)
        {
            ConnectionManager.Instance.FinishRotateEvent -= OnFinishRotateEvent;
            ConnectionManager.Instance.WaterConnected -= OnWaterConnected;
        }
    }

    void OnWaterConnected()
    {
        // The condition is checked again because the flag or the level may have changed since
        // subscribing.
        bool tutorialCondition = LevelLoader.Instance.LevelNumber == 0 && SaveManager.Instance.CurrentChapterNum == 0 && Tutorial;
        if (!tutorialCondition)
            return;

        Shape shape = BoardManager.Instance.boardCellList[aqueductIndex].GetComponentInChildren<Shape>();
        if(shape != null)
        {
            ShapeTutorialAnimator shapePulseAnimator = shape.meshFilter.GetComponent<ShapeTutorialAnimator>();
            if (shapePulseAnimator != null)
            {
                shapePulseAnimator.StopImmediatelyPulseAnimation();
                // The animator is disabled as well as stopped, so it stays idle afterwards.
                shapePulseAnimator.enabled = false;
            }
        }

        Tutorial = false;
    }

    void OnFinishRotateEvent()
    {
    }

    void OnSkyBecomeClear()
    {
        bool tutorialCondition = LevelLoader.Instance.LevelNumber == 0 && SaveManager.Instance.CurrentChapterNum == 0 && Tutorial;
        if (!tutorialCondition)
            return;

        Shape shape = BoardManager.Instance.boardCellList[aqueductIndex].GetComponentInChildren<Shape>();
        ShapeTutorialAnimator shapePulseAnimator = shape.meshFilter.GetComponent<ShapeTutorialAnimator>();
        // An existing animator is reused, so repeated sky-clear events do not stack components.
        if(shapePulseAnimator == null)
            shapePulseAnimator = shape.meshFilter.gameObject.AddComponent<ShapeTutorialAnimator>();
        shapePulseAnimator.StartPulseAnimation();
    }

}
