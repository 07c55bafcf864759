/*
 * Drives one chapter on the level-select map: its level buttons, the path line sprites between
 * them and the materials of its land meshes. Awake gathers the child buttons and meshes, Start
 * copies saved progress from SaveManager into each button, and SetState switches between the
 * locked and open looks, optionally animating the buttons in. Buttons are collected with
 * GetComponentsInChildren, so index i in the saved level list goes to the i-th button in hierarchy
 * order.
 */
using Utilits;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Chapter : MonoBehaviour
{
    public int chapterNumber;
    public ChapterState chapterState = ChapterState.Open;

    private MenuLevelButton[] levelButtons;
    private GameObject levelButtonsContainer;
    public Sprite[] lines;
    public SpriteRenderer[] lineRenderers;

    private MeshRenderer[] landMeshes;

    private void Awake()
    {
        levelButtons = GetComponentsInChildren<MenuLevelButton>();
        // Needs at least one child MenuLevelButton. Its parent is taken as the container that
        // SetState shows and hides as a whole.
        levelButtonsContainer = levelButtons[0].transform.parent.gameObject;
        landMeshes = GetComponentsInChildren<MeshRenderer>();
    }

    private void Start()
    {
        UpdateLevels();
    }

    public void OnSelected(int prevChapter)
    {
    }

    public void OnDeselected(int newChapter)
    {
    }

    public void UpdateLevels()
    {
        var manager = SaveManager.Instance;
        var chaptersData = manager.ChaptersData;
        LevelsData levelState;
        // Saved data is indexed by chapterNumber. A chapter with no entry is handled as never
        // played.
        if (chaptersData != null && chaptersData.Count > chapterNumber)
        {

            levelState = chaptersData[chapterNumber];
        }
        else
        {
            levelState = null;
        }

        // With saved data, buttons past the end of the saved list are locked. Without it, only
        // level 0 of chapter 0 opens, so a fresh game has one playable level. For example, chapter
        // 0 with no save and 5 buttons gives Open followed by four Locked.
        for (var i = 0; i < levelButtons.Length; i++)
        {
            levelButtons[i].chapterNumber = chapterNumber;

            if (levelState != null)
            {
                if (i < levelState.LevelsState.Count)
                    levelButtons[i].SetSavedState(levelState.LevelsState[i]);
                else
                    levelButtons[i].SetSavedState(LevelStateEnum.Locked);
            }
            else if (chapterNumber == 0 && i == 0)
                levelButtons[i].SetSavedState(LevelStateEnum.Open);
            else levelButtons[i].SetSavedState(LevelStateEnum.Locked);
            
            // There may be fewer line renderers than buttons; buttons past the last renderer get
            // no line.
            if (i < lineRenderers.Length)
            {
                // A state whose integer value is zero or more counts as passed and gets lines[1]
                // with the normal color; any other state gets lines[0] with the disabled color.
                // This means lines must hold at least two sprites.
                bool isPassed = (int) levelButtons[i].buttonState >= 0;
                lineRenderers[i].sprite = isPassed ? lines[1] : lines[0];
                lineRenderers[i].color = isPassed
                    ? Style.Instance.style.button3DNormal
                    : Style.Instance.style.button3DDisabled;
            }
        }
    }

    /// <summary>
    /// Linear search on levelNumber, giving null when no button matches.
    /// </summary>
    public MenuLevelButton GetLevelButton(int number)
    {
        foreach (var button in levelButtons)
        {
            if (button.levelNumber == number)
                return button;
        }
        return null;
    }

    /// <summary>
    /// Locked ignores animated and hides the buttons. Open always shows them and plays the
    /// AnimUtils show only when animated. Any other value only updates chapterState.
    /// </summary>
    public void SetState(ChapterState state, bool animated)
    {
        chapterState = state;
        switch (state)
        {
            case ChapterState.Locked:
                ChangeMaterial(false, false);
                levelButtonsContainer.SetActive(false);
                break;
            case ChapterState.Open:
                ChangeMaterial(true, animated);
                if (!animated)
                    levelButtonsContainer.SetActive(true);
                else
                {
                    levelButtonsContainer.SetActive(true);
                    AnimUtils.Instance.StartShow(levelButtonsContainer.transform);
                }
                break;
        }
    }

    private void ChangeMaterial(bool open, bool animated)
    {
        if (landMeshes != null)
        {
            foreach (var mesh in landMeshes)
            {
                if (open)
                {
                    // Picks the material by whether the mesh object's name contains "top",
                    // compared case-sensitively; every other mesh gets the bottom material.
                    mesh.material = mesh.name.Contains("top")
                        ? Style.Instance.style.chaptersMatTop : Style.Instance.style.chaptersMatBottom;
                }
                else
                {
                    mesh.material = mesh.name.Contains("top")
                        ? Style.Instance.style.chaptersMatTopLocked : Style.Instance.style.chaptersMatBottomLocked;
                }
            }
        }
    }
}
