using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One chapter's level states, indexed by level number.
/// </summary>
[System.Serializable]
public class LevelsData
{
    public string name = string.Empty;
    public List<LevelStateEnum> LevelsState;
}

/// <summary>
/// Класс, где хранятся все данные (паки уровней, закрыто или нет)
/// </summary>
[System.Serializable]
public abstract class SaveGame
{
    protected SaveGame()
    {

    }
}

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance;

    [SerializeField] public bool debug = false;

    #region Private Fields

    /// <summary>
    /// Stays null until a save is loaded or the first level result is saved.
    /// </summary>
    private List<LevelsData> chaptersData; 

    #endregion

    #region Public Properties

    public bool FirstStart
    {
        get
        {
            // A missing key counts as a first start.
            return PlayerPrefs.GetInt(Tags.FIRST_START, 1) == 1;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt(Tags.FIRST_START, 1);
            else
                PlayerPrefs.SetInt(Tags.FIRST_START, 0);
        }
    }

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
    }

    void Start()
    {
        InitChaptersData();
    }
#endregion

    #region Chapters Properties
    public int CurrentChapterNum
    {
        get
        {
            return PlayerPrefs.GetInt("chapter", 0);
        }
        set
        {
            PlayerPrefs.SetInt("chapter", value);
        }
    }

    public List<LevelsData> ChaptersData { get
        {
            return chaptersData;
        }
    }
    public LevelsData LevelsData
    {
        get
        {
            if (chaptersData == null)
                return null;
            // CurrentChapterNum must be within chaptersData, or this throws.
            return chaptersData[CurrentChapterNum];
        }
    } 
    #endregion

    public UnlockType unlockType
    {
        // Reads as enum value 0 when nothing is stored.
        get { return (UnlockType)PlayerPrefs.GetInt(Tags.UNLOCK_TYPE, 0); }
        set { PlayerPrefs.SetInt(Tags.UNLOCK_TYPE, (int)value); }
    }

    public int qualityLevel
    {
        // -1 means no quality level has been stored yet.
        get { return PlayerPrefs.GetInt(Tags.QUALITY_LEVEL, -1); }
        set { PlayerPrefs.SetInt(Tags.QUALITY_LEVEL, value); }
    }

    public LevelsData GetLevelDataByChapter(int chapterNumber)
    {
        return chaptersData[chapterNumber];
    }
    
    public void SaveCurrentLevel(LevelStateEnum state)
    {
        // Nothing is written in debug mode or in the generation room.
        if (debug || GameManager.Instance.IsGenerationRoom)
            return;

        Saves saves = new Saves();
        LevelLoader levelLoader = LevelLoader.Instance;
        if (chaptersData == null)
        {
            chaptersData = new List<LevelsData>();
            LevelsData data = new LevelsData();
            chaptersData.Add(data);
            // With no save, a single chapter is created here, so CurrentChapterNum must be 0 at
            // this point. The append below only lands at LevelNumber when LevelNumber equals
            // Count, so levels must be saved in order.
            chaptersData[CurrentChapterNum].LevelsState = new List<LevelStateEnum>();
        }
        //если текущего уровня нет в списке, то добавляем
        if (chaptersData[CurrentChapterNum].LevelsState.Count <= levelLoader.LevelNumber)
            chaptersData[CurrentChapterNum].LevelsState.Add(state);
        else//иначе сохраняем результат
            chaptersData[CurrentChapterNum].LevelsState[levelLoader.LevelNumber] = state;

        //если текущий уровень последний, добавляем новую главу
        if (levelLoader.IsLastLevelAtChapter && CurrentChapterNum == chaptersData.Count - 1)
        {
            // Finishing the last level of the newest chapter opens a new chapter with its first
            // level Open.
            LevelsData data = new LevelsData();
            chaptersData.Add(data);
            chaptersData[CurrentChapterNum + 1].LevelsState = new List<LevelStateEnum>();
            //Первый уровень доступен
            chaptersData[CurrentChapterNum + 1].LevelsState.Add(LevelStateEnum.Open);
        }
        //если список уровней отличается на единицу, добавляем уровень с состоянием Open
        else if (!levelLoader.IsLastLevelAtChapter && LevelLoader.Instance.LevelNumber == chaptersData[CurrentChapterNum].LevelsState.Count - 1)
        {
            // Saving the newest level opens the next one in its chapter. For example, with 3 states
            // and LevelNumber 2 of more levels, a fourth state is added as Open.
            chaptersData[CurrentChapterNum].LevelsState.Add(LevelStateEnum.Open);
        }

        // The whole chapter list is written every time, not only the changed level.
        saves.ChaptersData = chaptersData;
        SaveGameSystem.SaveGame(saves, Tags.SAVE_NAME);
    }
    
    Saves LoadGame()
    {
        Saves saves = SaveGameSystem.LoadGame(Tags.SAVE_NAME) as Saves;
        return saves;
    }

    public void SaveGame()
    {
        if (debug)
            return;
        Saves saves = new Saves()
        {
            ChaptersData = chaptersData
        };
        
        SaveGameSystem.SaveGame(saves, Tags.SAVE_NAME);
    }

    public bool DeleteAllSaves()
    {
        bool result = SaveGameSystem.DeleteSaveGame(Tags.SAVE_NAME);
        // Also clears PlayerPrefs, resetting first start, chapter, unlock type and sound, and the
        // progress held in memory. Only the file deletion result is returned.
        PlayerPrefs.DeleteAll();
        chaptersData = null;
        return result;
    }
    
    void InitChaptersData()
    {
        Saves saves = LoadGame();
        // With no save file, chaptersData stays null.
        if (saves != null)
        {
            chaptersData = saves.ChaptersData;
        }
    }

    #region Events 
    public delegate void SaveInitializedDelegate();
    #endregion
}
