/*
 * A persistent singleton that starts levels and returns to the menu by driving the camera and
 * SceneController. It also answers questions about the current level from chaptersScriptableObj
 * and SaveManager. StartLevel and FirstStartScene set LevelNumber and the saved chapter number
 * first, because the resource paths and properties here read both later. While the game scene
 * loads, OnSceneLoadingInProgress waits for the level's environment prefab. After any load,
 * AfterSceneLoad informs the camera and raises MenuLoadedEvent or LevelSceneLoadedEvent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using Firebase.Analytics;

public class LevelLoader : MonoBehaviour
{
    [System.Serializable]
    public class Chapter
    {
        public List<LevelScriptableObject> Levels;
    }

    public int TotalChaptersCount;

    public static LevelLoader Instance;

    public ChaptersScriptableObject chaptersScriptableObj;

    public CameraMan cameraMan { get; private set; }

    /// <summary>
    /// Seconds waited after the camera is prepared and before FadeAndLoadScene is called.
    /// </summary>
    [SerializeField]  private float delayBeforeLoad;

    public delegate void MenuLoadedDelegate();
    public event MenuLoadedDelegate MenuLoadedEvent;
    public delegate void LevelSceneLoadedDelegate();
    public event LevelSceneLoadedDelegate LevelSceneLoadedEvent;
    public GameObject environment { get; private set; }

    void Awake()
    {
        cameraMan = FindObjectOfType<CameraMan>();

        // The first instance claims Instance; any later one destroys its own game object.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this);
    }

    void Start()
    {

        // When a GameManager exists, Start returns before TotalChaptersCount is set and before any
        // scene hooks are registered.
        if(GameManager.Instance != null)
        {
            return;
        }

        TotalChaptersCount = chaptersScriptableObj.Chapters.Count;

        SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
        SceneController.Instance.SceneLoadingInProgressEvent += OnSceneLoadingInProgress;

    }

	// Update is called once per frame
	void Update () {
        // Escape quits the application only while the menu scene is active.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (SceneManager.GetActiveScene().name.Equals(Tags.SCENE_MENU))
            {
                Application.Quit();
            }
        }
    }

    void OnDisable()
    {
        SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
        SceneController.Instance.SceneLoadingInProgressEvent -= OnSceneLoadingInProgress;
    }

    public int LevelNumber { get; private set; }
    
    //SceneLoading
    public IEnumerator LoadEnvironmentFromPrefab()
    {
        // Path example: chapter 1, level 4 gives Levels_environments/level_1_4; environment stays
        // unchanged until the request finishes.
        ResourceRequest request = Resources.LoadAsync("Levels_environments/level_" + SaveManager.Instance.CurrentChapterNum + "_" + LevelNumber, typeof(GameObject));
        // Wait for completion
        while (!request.isDone)
            yield return null;
        // The as cast leaves environment null if the loaded asset is missing or not a GameObject.
        environment = request.asset as GameObject;
    }

    public bool IsLastLevelAtChapter
    {
        // The last index is levelsCount - 1, so with 10 levels this is true at LevelNumber 9.
        get { return LevelNumber == chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount - 1; }
    }

    public bool IsTheFinalOfAChapter
    {
        get
        {
            int chapter = SaveManager.Instance.CurrentChapterNum;
            return LevelNumber == chaptersScriptableObj.Chapters[chapter].levelsCount - 1;
        }
    }

    public Vector3 FinalLevelCameraMoveTo
    {
        get
        {
            return chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].finalLevelCameraPos;
        }
    }

    public int CurrentLevelsCount
    {
        get
        {
            return chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount;
        }
    }

    public int ChaptersCount
    {
        get
        {
            return chaptersScriptableObj.Chapters.Count;
        }
    }

    public LevelScriptableObject Level
    {
        // Loaded from Resources on every read, for example Level_1_4 for chapter 1, level 4.
        get { return Resources.Load<LevelScriptableObject>("Level_"+SaveManager.Instance.CurrentChapterNum+"_" + LevelNumber); }
    }

    #region SceneLoadingProccess
    public void LoadEnvironment()
    {
        StartCoroutine(LoadEnvironmentFromPrefab());
    }

    public void StartLevel(Transform levelButton, int chapterNum, int levelNum)
    {
		
		FirebaseAnalytics.LogEvent ("Buttons", "click_level_start",  string.Concat("level: ", levelNum, ", chapter: ", chapterNum));

        // Set before the camera and load calls, because the game scene load builds its resource
        // path from both values.
        LevelNumber = levelNum;
        SaveManager.Instance.CurrentChapterNum = chapterNum;

        //Level setup--> camera
        cameraMan.BeforeLoadLevel(levelButton);

        //Level Loading
        StartCoroutine(LoadScene(delayBeforeLoad));

    }

    public void FirstStartScene()
    {
        // Does anything only when SaveManager reports a first start, then loads chapter 0, level
        // 0.
        if(!SaveManager.Instance.FirstStart)
        {
            return;
        }

        LevelNumber = 0;
        SaveManager.Instance.CurrentChapterNum = 0;

        StartCoroutine(LoadScene(delayBeforeLoad));
    }

    IEnumerator OnSceneLoadingInProgress(string name)
    {
        switch (name)
        {
            case Tags.SCENE_MENU:
                yield break;

            case Tags.SCENE_GAME:
                // Yielding the nested coroutine holds this step until the environment prefab
                // request completes.
                yield return StartCoroutine(LoadEnvironmentFromPrefab());
                break;
        }
    }

    IEnumerator LoadScene(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (SceneController.Instance != null)
        {
            //Scene Loading
            SceneController.Instance.FadeAndLoadScene(Tags.SCENE_GAME);
        }
    }

    void AfterSceneLoad(string name)
    {
        // The camera is told about the loaded scene before any listener runs.
        cameraMan.AfterLevelLoad(name);

        switch (name)
        {
            case Tags.SCENE_MENU:
                if (MenuLoadedEvent != null)
                {
                    MenuLoadedEvent();
                }
                break;

            case Tags.SCENE_GAME:
                if (LevelSceneLoadedEvent != null)
                {
                    LevelSceneLoadedEvent();
                }
                break;
        }
    }


    #endregion


    #region BackToMenu
    public void BackToMenu()
    {
        // Camera preparation starts first, and the menu load follows after delayBeforeLoad.
        cameraMan.BeforeBackToMenu();

        StartCoroutine(LoadMenu(delayBeforeLoad));
    }

    IEnumerator LoadMenu(float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneController.Instance.FadeAndLoadScene(Tags.SCENE_MENU);
    }
    #endregion
}
