/*
 * Enforces the win and loss rules of a level in one of three modes: Simple, LimitedSteps and
 * LimitedWater. Start subscribes to ConnectionManager and CloudsParticles events and loads the
 * step and water budgets from the loaded level, or from the BoardManager level in the generation
 * room. Rotations spend steps, and in water mode a timer coroutine drains water at a rate equal to
 * the number of waterfalls running. The class raises events for counter ticks, game over and wins,
 * and GetLevelState turns the remaining budget into a star rating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class GameModeManager : MonoBehaviour
{

    public delegate void GameOverDelegate();
    public delegate void StepTickDelegate(int max, int count);
    public delegate void WaterTickDelegate(int max, int count);
    public delegate void WinGameDelegate(GameModesEnum gameMode);

    public event GameOverDelegate GameOverEvent;
    public event StepTickDelegate StepTickEvent;
    public event WaterTickDelegate WaterTickEvent;
    public event WinGameDelegate WinGameEvent;

    public GameModesEnum GameMode;

    [SerializeField]
    private GameOverDialog gameOverDialog;

    /// <summary>
    /// Remaining steps and water. The matching maximums below are kept so that ratings and restarts
    /// can refer back to the starting budget.
    /// </summary>
    [SerializeField]
    private int StepsCounter;
    [SerializeField]
    private int WaterCounter;
    private int stepsCounterMax = 1;
    private int waterCounterMax = 1;
    /// <summary>
    /// Count of waterfalls now on: OnWaterFallTurnedOn adds one and OnWaterFallTurnOff removes one.
    /// WaterTimer drains this many units per tick.
    /// </summary>
    private int waterMultiplier;
    private Coroutine WaterTickCoroutine;
    [SerializeField]
    private float waterDrainSpeed = .5f;

    private bool exitFound;

    /// <summary>
    /// Gives the remaining count for the active mode: steps in LimitedSteps, water in every other
    /// mode.
    /// </summary>
    public int GetMax()
    {
        return GameMode == GameModesEnum.LimitedSteps ? StepsCounter : WaterCounter;
    }

    void Start()
    {
        ConnectionManager.Instance.FinishRotateEvent += OnFinishRotate;
        ConnectionManager.Instance.WaterFallTurnedOnEvent += OnWaterFallTurnedOn;
        ConnectionManager.Instance.WaterFallTurnOffEvent += OnWaterFallTurnOff;
        ConnectionManager.Instance.ExitFoundEvent += OnExitFound;
        ConnectionManager.Instance.ExitLostEvent += OnExitLost;
        CloudsParticles.Instance.SkyBecomeClear += OnSkyBecomeClear;

        if (!GameManager.Instance.IsGenerationRoom)
        {
            GameMode = LevelLoader.Instance.Level.LevelFeatures.GameMode;
            stepsCounterMax = StepsCounter = LevelLoader.Instance.Level.LevelFeatures.StepsNum;
            waterCounterMax = WaterCounter = LevelLoader.Instance.Level.LevelFeatures.WaterNum;
        }
        else
        {
            GameMode = BoardManager.Instance.level.LevelFeatures.GameMode;
            stepsCounterMax = StepsCounter = BoardManager.Instance.level.LevelFeatures.StepsNum;
            waterCounterMax = WaterCounter = BoardManager.Instance.level.LevelFeatures.WaterNum;
        }

        // In the generation room the water timer starts at once. In normal play it waits for
        // OnSkyBecomeClear.
        if (GameManager.Instance.IsGenerationRoom && GameMode == GameModesEnum.LimitedWater)
        {
            WaterTickCoroutine = StartCoroutine(WaterTimer());
        }
    }

    void OnSkyBecomeClear()
    {
        switch (GameMode)
        {
            case GameModesEnum.Simple: break;
            case GameModesEnum.LimitedSteps: break;
            case GameModesEnum.LimitedWater:
                WaterTickCoroutine = StartCoroutine(WaterTimer());
                break;
        }
    }

    /// <summary>
    /// The null checks skip managers that no longer exist when this object is disabled.
    /// </summary>
    void OnDisable()
    {
        if (ConnectionManager.Instance != null)
        {
            ConnectionManager.Instance.FinishRotateEvent -= OnFinishRotate;
            ConnectionManager.Instance.WaterFallTurnedOnEvent -= OnWaterFallTurnedOn;
            ConnectionManager.Instance.WaterFallTurnOffEvent -= OnWaterFallTurnOff;
            ConnectionManager.Instance.ExitFoundEvent -= OnExitFound;
            ConnectionManager.Instance.ExitLostEvent -= OnExitLost;
        }
        if (CloudsParticles.Instance != null)
        {
            CloudsParticles.Instance.SkyBecomeClear -= OnSkyBecomeClear;
        }
    }

    void OnExitLost()
    {
        exitFound = false;
    }

    /// <summary>
    /// Every waterDrainSpeed seconds, drains waterMultiplier units and reports a tick only if
    /// something drained. The game is won when no waterfall is on, no water animation runs and the
    /// exit is connected. For example, 10 water with two waterfalls at 0.5 s reaches 8, 6, 4, 2, 0,
    /// so game over comes after 2.5 s. The counter can pass below zero (1 - 2 = -1), which still
    /// counts as empty.
    /// </summary>
    IEnumerator WaterTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(waterDrainSpeed);
            WaterCounter -= waterMultiplier;

            if (WaterTickEvent != null && waterMultiplier != 0)
            {
                WaterTickEvent(waterCounterMax, WaterCounter);
            }
            if (waterMultiplier == 0 && ConnectionManager.Instance.waterAnimsCounter == 0 && exitFound)
            {
                WinGameEvent(GameMode);
                StopCoroutine(WaterTickCoroutine);
                break;
            }
            if (WaterCounter <= 0)
            {

                if (GameOverEvent != null)
                {
                    GameOverEvent();
                }

                ConnectionManager.Instance.DrainAllWater();
                break;
            }
        }
    }

    /// <summary>
    /// LimitedSteps wins as soon as the exit connects. LimitedWater only records it and lets
    /// WaterTimer declare the win once the water stops flowing.
    /// </summary>
    void OnExitFound()
    {
        exitFound = true;
        switch (GameMode)
        {
            case GameModesEnum.Simple: break;
            case GameModesEnum.LimitedSteps:
                WinGameEvent(GameMode);
                break;
            case GameModesEnum.LimitedWater: break;
        }
    }

    public LevelStateEnum GetLevelState()
    {
        var state = LevelStateEnum.Passed;
        switch (GameMode)
        {
            case GameModesEnum.Simple: break;
            case GameModesEnum.LimitedSteps:
                state = CalculateStars(StepsCounter, stepsCounterMax);
                break;
            case GameModesEnum.LimitedWater:
                state = CalculateStars(WaterCounter, waterCounterMax);
                break;
        }
        return state;
    }

    /// <summary>
    /// Rates the remaining fraction of the budget: 0.4 or more gives three stars, 0.2 up to 0.4
    /// gives two, and less gives one. For example, 3 of 10 steps left is 0.3 and gives TwoStars,
    /// while 4 of 10 gives ThreeStars.
    /// </summary>
    LevelStateEnum CalculateStars(int attemptsCount, int max)
    {
        float normalized = (float)attemptsCount / max;
        if (normalized >= .4f)
        {
            return LevelStateEnum.ThreeStars;
        }
        else if (normalized >= .2f && normalized < .4f)
        {
            return LevelStateEnum.TwoStars;
        }
        else
        {
            return LevelStateEnum.OneStar;
        }
    }

    /// <summary>
    /// In LimitedWater with no water left, turning on a waterfall ends the game instead of adding
    /// to the drain rate. Otherwise the drain rate goes up and a sound plays outside the generation
    /// room.
    /// </summary>
    void OnWaterFallTurnedOn()
    {
        if (GameMode == GameModesEnum.LimitedWater && WaterCounter == 0)
        {
            if (GameOverEvent != null)
            {
                GameOverEvent();
            }
        }
        else
        {
            waterMultiplier++;
            if (!GameManager.Instance.IsGenerationRoom)
                SoundManager.Instance.PlaySound(AudioClipEnum.WaterFallIn);
        }
    }

    void OnWaterFallTurnOff()
    {
        waterMultiplier--;
        // The sound plays only when the last running waterfall stops.
        if (waterMultiplier == 0 && !GameManager.Instance.IsGenerationRoom)
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterFallOut);
    }

    /// <summary>
    /// In LimitedSteps each finished rotation costs one step. When the last step is spent, the game
    /// just stops running if FindFinalModule succeeds, and game over is raised otherwise.
    /// </summary>
    void OnFinishRotate()
    {
        if (GameMode == GameModesEnum.LimitedSteps)
        {
            StepsCounter--;
            if (StepTickEvent != null)
            {
                StepTickEvent(stepsCounterMax, StepsCounter);
            }

            if (StepsCounter == 0)
            {
                if (ConnectionManager.Instance.FindFinalModule())
                {
                    GameManager.Instance.gameRunning = false;
                }
                else
                {
                    if (GameOverEvent != null)
                    {
                        GameOverEvent();

                    }
                }
            }
        }
    }

    /// <summary>
    /// Listeners get the full budgets through the tick events before the counters themselves are
    /// reset.
    /// </summary>
    public void OnRestart()
    {
        exitFound = false;

        if (GameMode == GameModesEnum.LimitedSteps && StepTickEvent != null)
        {
            StepTickEvent(stepsCounterMax, stepsCounterMax);
        }
        if (GameMode == GameModesEnum.LimitedWater && WaterTickEvent != null)
        {
            WaterTickEvent(waterCounterMax, waterCounterMax);
        }
        StepsCounter = stepsCounterMax;
        WaterCounter = waterCounterMax;
    }
}
