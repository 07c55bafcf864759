/*
 * Runs one level session: it builds the level, reacts to the game mode's win and lose events,
 * shows the end dialogs and ads, restarts the board and returns to the menu. It is a singleton
 * that other scripts reach through Instance and whose Restart, Win, Lose and BackToMenu events
 * they subscribe to. A win sets WinGame, and when the game scene is about to unload that flag
 * decides whether progress is saved and the chapter advanced. In the generation room scene the
 * level is not built from the loader, no loss handling runs, and win dialogs use level and chapter
 * 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour 
{
    public delegate void BackToMenuDelegate();
    public delegate void GameLooseDelegate();
    public delegate void GameWinDelegate();
    public delegate void InitGameDelegate();
    public delegate void RestartDelegate();

    public BoardManager BoardScript;
    /// <summary>
    /// Set by the first GameManager to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static GameManager Instance; //Singleton

    [SerializeField]
    private GameModeManager _gameModeManager;
    [SerializeField]
    private GameOverDialog gameOverDialog;

    public GameModeManager gameModeManager
    {
        get { return _gameModeManager; }
    }

    public event RestartDelegate RestartEvent;
    public event GameWinDelegate GameWinEvent;
    public event GameLooseDelegate GameLooseEvent;
    public event BackToMenuDelegate BackToMenuEvent;
    public event InitGameDelegate InitGameEvent;

    /// <summary>
    /// Set on a win and cleared only at the end of a restart; BeforeSceneUnload reads it to decide
    /// whether to save.
    /// </summary>
    public bool WinGame { get; private set; }
    /// <summary>
    /// Starts true only in the generation room; a win or loss sets it false, and OnClickRestart
    /// does nothing while it is true.
    /// </summary>
    public bool gameRunning { get; set;}
    public bool IsGenerationRoom { get; private set; }
    

    void Awake()
    {
        if (Instance == null) Instance = this;
        else if (Instance != this) Destroy(gameObject);

        // Computed even on a duplicate that is being destroyed, since Awake goes on after Destroy.
        IsGenerationRoom = SceneManager.GetActiveScene().name == Tags.SCENE_GENERATION_ROOM;
    }

    void Start () 
    {
        // The board is loaded before subscribing, so game mode events raised later find the level
        // already built.
        InitGame();
        
        gameModeManager.GameOverEvent += OnGameLoose;
        gameModeManager.WinGameEvent += OnWinGame;
        gameRunning = IsGenerationRoom;
	}

    void Update()
    {
        // Escape leaves for the menu only in the game scene; elsewhere the key is ignored.
        if(Input.GetKeyUp(KeyCode.Escape)) 
        {
            if (SceneManager.GetActiveScene().name.Equals(Tags.SCENE_GAME))
            {
                OnClickContinue();
            }
        }
    }

	void OnEnable()
	{
        // Subscribes only if a SceneController already exists when this component is enabled.
        if(SceneController.Instance != null)
        {
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;    
        }	
	}

    void BeforeSceneUnload(string sceneName)
    {
        switch(sceneName)
        {
            case Tags.SCENE_GAME:
                if(WinGame)
                {
                    var levelState = gameModeManager.GetLevelState();
                    SaveManager.Instance.SaveCurrentLevel(levelState);

                    // Advances the chapter only at the last level of a chapter that is not the
                    // final one. Example: with ChaptersCount 3 and chapter 1, it becomes 2; at
                    // chapter 2 it stays.
                    if (LevelLoader.Instance.IsLastLevelAtChapter
                        && SaveManager.Instance.CurrentChapterNum != (LevelLoader.Instance.ChaptersCount - 1))
                    {
                        SaveManager.Instance.CurrentChapterNum++;
                    }    
                }	
                break;
        }
    }

    /// <summary>
    /// Order matters: listeners hear GameWinEvent before the dialog shows, and WinGame is set last,
    /// after gameRunning was cleared inside ShowWinDialog.
    /// </summary>
    public void OnWinGame(GameModesEnum gameMode)
    {
        PowerManager.Instance.OnGameEnd();
        SoundManager.Instance.PlaySound(AudioClipEnum.WinGame);

        if (GameWinEvent != null) GameWinEvent();
        ShowWinDialog();
        WinGame = true;

        StartCoroutine(ShowInterstitial());
    }

    void OnDisable()
    {
        gameModeManager.GameOverEvent -= OnGameLoose;
        gameModeManager.WinGameEvent -= OnWinGame;

        if (SceneController.Instance != null)
        {
            SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
        }
    }

    private void InitGame() 
    {
        if (IsGenerationRoom) return;

        //LevelEnvironmentInit
        if (LevelLoader.Instance.environment != null)
        {
            Instantiate(LevelLoader.Instance.environment);
        }

        //We inicialize game   
        BoardScript.LoadFromScriptableObj(LevelLoader.Instance.Level);
    } 

    private void ShowWinDialog() 
    {
        gameRunning = false;
        // These stay 0 in the generation room, so its dialog and analytics event report level 0,
        // chapter 0.
        int saveChapter = 0;
        int saveLevelNumber = 0;

        if (!IsGenerationRoom)
        {
            saveChapter = SaveManager.Instance.CurrentChapterNum;
            saveLevelNumber = LevelLoader.Instance.LevelNumber;

            LevelLoader.Instance.cameraMan.OnLevelPassed();
        }

        gameOverDialog.ShowWinDialog(saveChapter, saveLevelNumber, (int)gameModeManager.GetLevelState());

        FirebaseAnalytics.LogEvent("Level_complete",
            "level_name",
            "level: "+ saveLevelNumber + ", chapter: " + saveChapter);
    }

    /// <summary>
    /// In the generation room a loss is ignored entirely: no ad, no event, no dialog.
    /// </summary>
    public void OnGameLoose()
    {
        if (!IsGenerationRoom)
        {
            StartCoroutine(ShowInterstitial());

            PowerManager.Instance.OnGameEnd();
            gameRunning = false;

            if (GameLooseEvent != null) GameLooseEvent();
            if (LevelLoader.Instance.cameraMan != null)
            {
                LevelLoader.Instance.cameraMan.OnLevelPassed();
            }

            gameOverDialog.ShowLooseDialog(SaveManager.Instance.CurrentChapterNum, LevelLoader.Instance.LevelNumber);

            FirebaseAnalytics.LogEvent("Level_lose",
            "level_name",
            "level: " + LevelLoader.Instance.LevelNumber +
            ", chapter: " + SaveManager.Instance.CurrentChapterNum);
        } 
    }

    /// <summary>
    /// Waits half a second so the end dialog can appear before the interstitial ad.
    /// </summary>
    private IEnumerator ShowInterstitial() 
    {
        yield return new WaitForSeconds(0.5f);

        AdManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// The reset happens while the screen is faded to black: board, water, listeners, game mode,
    /// then camera, and only after the fade back are WinGame and the lose flag cleared.
    /// </summary>
    IEnumerator FadeForRestart()
    {
        yield return StartCoroutine(SceneController.Instance.Fade(1));

        BoardScript.Restart();
        ConnectionManager.Instance.DrainAllWater();

        if (RestartEvent != null) RestartEvent();

        gameModeManager.OnRestart();
        yield return new WaitForSeconds(0.5f);
        LevelLoader.Instance.cameraMan.OnClickRestart();
        yield return StartCoroutine(SceneController.Instance.Fade(0));

        WinGame = false;
        ConnectionManager.Instance.IsFinalModuleBeforeLoseFound = false;
    }

    //Restart current scene
    void Restart() 
    {
        StartCoroutine(FadeForRestart());
    }

    /// <summary>
    /// Ignored while the game is running, so a restart can only start after a win or loss.
    /// </summary>
    public void OnClickRestart() 
    {
        if (gameRunning) return;
        Restart();
    }

    public void OnClickContinue() 
    {
        LevelLoader.Instance.cameraMan.BeforeBackToMenu();
        LevelLoader.Instance.BackToMenu();
    }
}
