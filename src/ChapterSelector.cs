/*
 * Scrolls a strip of chapters sideways to one chapter at a time and keeps the chapters, the
 * indicator row and the prev/next buttons in step. SetChapter tells the old chapter it is
 * deselected, passes the new index to ChapterIndicators, restarts the scroll coroutine and
 * refreshes both buttons. On each frame of the scroll, SendEventsToChapters works out which
 * chapter is under the strip's position and selects it once on arrival. It also sticks or releases
 * the unlock buttons in Chapters as the strip passes the first locked chapter. Start scales the
 * strip and stickingDist by the camera's rate, then jumps without animation to the saved chapter.
 */
using UnityEngine;
using System.Collections;

public class ChapterSelector : MonoBehaviour
{
    public delegate void ChapterSelectDelegate(int chapterNumber);
    public event ChapterSelectDelegate ChapterSelectEvent;

    public AnimationCurve easeCurve;
    public Transform scrollable;
    int chapter;

    public float stickingDist = 25; //distance beetween two chapters
    public float distanceBetweenChapters = 25;
    public float scrollSpeed = 1f;

    IEnumerator transition;

    public Chapters chaptersScript { get; private set; }
    ChapterIndicators chapterIndicators;

    ChapterButton prevButton;
    ChapterButton nextButton;
    
    /// <summary>
    /// -1 means nothing has been selected yet, so the first arrival always fires OnSelected.
    /// </summary>
    int prevSelectedChapter = -1;

    float cameraRate;

    void Awake()
    {
        chaptersScript = GetComponent<Chapters>();

        chapterIndicators = GetComponentInChildren<ChapterIndicators>();

        ChapterButton[] buttons = GetComponentsInChildren<ChapterButton>();
        // Expects at least two ChapterButton children in either order; the first one's type
        // decides which is prev and which is next.
        if (buttons[0].buttonType == ChapterButton.ChapterButtonType.Prev)
        {
            prevButton = buttons[0];
            nextButton = buttons[1];
        }
        else
        {
            prevButton = buttons[1];
            nextButton = buttons[0];   
        }
    }

	
    void Start()
    {
        if(Camera.main != null)
        {
            CameraMan cameraMan = Camera.main.GetComponent<CameraMan>();
            if(cameraMan != null)
            {
                cameraRate = cameraMan.cameraRate;
                // The strip and its step shrink together: cameraRate 2 halves the scale and turns
                // a stickingDist of 25 into 12.5.
                scrollable.localScale = scrollable.localScale / cameraRate;
                stickingDist /= cameraRate;
            }
        }

        // Jumps without animation to the chapter stored by SaveManager.
        SetChapter(SaveManager.Instance.CurrentChapterNum);
    }

    void OnEnable()
    {
        if(LevelLoader.Instance != null)
        {
            LevelLoader.Instance.MenuLoadedEvent += OnMenuLoaded;
        }
    }

    void OnDisable()
    {
        if (LevelLoader.Instance != null)
        {
            LevelLoader.Instance.MenuLoadedEvent -= OnMenuLoaded;
        }
    }

    void OnMenuLoaded()
    {
    }

    public void NextChapter()
    {
        // Clamped to 0 to totalChapters - 1, so at either end the target equals the current
        // chapter and nothing happens.
        int targetChapter = Mathf.Clamp(chapter + 1, 0, chaptersScript.totalChapters - 1);
        if (targetChapter != chapter)
        {
            SetChapter(targetChapter, true);
        }
    }

    public void PrevChapter()
    {
        int targetChapter = Mathf.Clamp(chapter - 1, 0, chaptersScript.totalChapters - 1);
        if (targetChapter != chapter)
        {
            SetChapter(targetChapter, true);
        }
    }

    public void SetChapter(int chapterNumber)
    {
        SetChapter(chapterNumber, false);
    }

    public void SetChapter(int chapterNumber, bool animated)
    {
        // Runs before chapter is overwritten, so the outgoing chapter learns which chapter
        // replaces it.
        chaptersScript.chapters[chapter].OnDeselected(chapterNumber);

        chapter = chapterNumber;
        chapterIndicators.SetChapter(chapter, animated);

        if (transition != null)
        {
            StopCoroutine(transition);
        }
        transition = TransitionToChapter(animated);
        StartCoroutine(transition);

        prevButton.UpdateButtonState();
        nextButton.UpdateButtonState();
    }

    IEnumerator TransitionToChapter(bool animated)
    {
        Vector3 from = scrollable.localPosition;
        Vector3 to = scrollable.localPosition;
        // Chapter n rests at x = -stickingDist * n, for example -50 for chapter 2 with
        // stickingDist 25.
        to.x = - stickingDist * chapter;

        // A call without animation starts near the end of the curve, so only a short final step
        // remains and the strip all but jumps to the target.
        float progress = animated ? 0f : 0.98f;
        float easeValue = 0f;
        float prevX = scrollable.localPosition.x;

        while (progress < 1f)
        {
            progress += scrollSpeed * Time.smoothDeltaTime;

            easeValue = easeCurve.Evaluate(progress);
            scrollable.localPosition = Vector3.Lerp(from, to, easeValue);

            // Runs each frame so chapter selection and unlock-button sticking track the strip as
            // it moves.
            SendEventsToChapters(prevX - scrollable.localPosition.x);
            prevX = scrollable.localPosition.x;

            yield return null;
        }
    }

    void SendEventsToChapters(float deltaX)
    {
        //Calc chapter
        int currChapter = -(int)(Mathf.Round(scrollable.localPosition.x / stickingDist));
        //Focus and release chapters
        if ((currChapter == chapter) || (currChapter == chapter && Mathf.Abs(scrollable.localPosition.x % stickingDist) < 1f))
        {
            // Guards against sending OnSelected again on every frame while the strip rests on the
            // same chapter.
            if (prevSelectedChapter != currChapter)
            {
                chaptersScript.chapters[currChapter].OnSelected(prevSelectedChapter);
                prevSelectedChapter = currChapter;
            }
        }
        //Sticking and releasing unlock buttons
        float fromStickingToUnlockButtons = -scrollable.localPosition.x - chaptersScript.lockedChaptersFrom * stickingDist;
        if (Mathf.Abs(fromStickingToUnlockButtons) < 4f) //Sticing unlock button
        {
            if (fromStickingToUnlockButtons > 0) //Releasing
            {
                chaptersScript.ReleaseUnlockButtons();
            }
            else //Sticking
            {
                chaptersScript.StickUnlockButtons();
            }
        }
    }

    public int GetActiveChapter()
    {
        // Read by Chapters so it can single out the active chapter during unlocking.
        return chapter;
    }

}
