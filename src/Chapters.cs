/*
 * Collects the chapter objects under this transform and sets each one open or locked from the
 * saved unlock type and lockedChaptersFrom. Start first applies a store-specific override, then
 * calls UpdateChaptersState, which places the unlock buttons and sets every chapter's state.
 * UnlockAllChapters saves the new unlock type and plays a material and light animation before
 * opening every chapter. ChapterSelector calls StickUnlockButtons and ReleaseUnlockButtons while
 * scrolling, which move the unlock buttons between its scrollable strip and the scene root.
 */
using UnityEngine;
using System.Collections;

public class Chapters : MonoBehaviour
{

    [SerializeField]
    int totalChaptersCount = 6;
    public int totalChapters { get { return totalChaptersCount; } }

    public Chapter[] chapters { get; private set; }
    [SerializeField]
    private GameObject unlockButtons;

    public ChapterSelector chapterSelector;
    /// <summary>
    /// Index of the first chapter that stays locked while unlockType is None.
    /// </summary>
    public int lockedChaptersFrom = 3;

    void Awake()
    {
        chapters = GetComponentsInChildren<Chapter>();
        chapterSelector = GetComponent<ChapterSelector>();
    }

    void Start()
    {
        if (ReleaseManager.instance.store == AppStore.MiMarket)
        {
            SaveManager.Instance.unlockType = UnlockType.Advertises;
            // With the type no longer None, every chapter opens below and the unlock buttons are
            // not placed.
            lockedChaptersFrom = totalChaptersCount;
        }

        UpdateChaptersState();
    }

    public void UpdateUnlockButtonsPosition()
    {
        if(SaveManager.Instance != null && SaveManager.Instance.unlockType == UnlockType.None)
        {
            // Placed at the first locked slot, for example 3 * 25 = 75 on x.
            unlockButtons.transform.localPosition = new Vector3(lockedChaptersFrom * chapterSelector.distanceBetweenChapters, 0, 0);
            unlockButtons.SetActive(true);
        }
    }

    public void UpdateChaptersState()
    {
        UpdateUnlockButtonsPosition();

        for (int i = 0; i < chapters.Length; i++)
        {
            // A chapter is locked only when its index is at or past lockedChaptersFrom and nothing
            // is unlocked yet.
            if (i >= lockedChaptersFrom && SaveManager.Instance.unlockType == UnlockType.None)
            {
                chapters[i].SetState(ChapterState.Locked, false);   
            }
            else
            {
                chapters[i].SetState(ChapterState.Open, false);
            }
        }
    }

    public void UnlockAllChapters(UnlockType unlockType) {
        StartCoroutine(UnlockTransaction(unlockType));
    }

    IEnumerator UnlockTransaction(UnlockType unlockType) {

        // Saved first, so anything reading the unlock type during the animation already sees the
        // new value.
        SaveManager.Instance.unlockType = unlockType;

        float progress = 0f;

        float transpYTopStock = 16f;
        float transpYTop = 16f;

        // First phase: over two seconds, the y of _TransperancyY on both locked materials falls
        // from 16 to 0.
        while (progress < 2f) {
            progress += Time.deltaTime;

            transpYTop = Mathf.Lerp(transpYTopStock, 0, progress / 2f);
            Style.Instance.style.chaptersMatTopLocked.SetVector("_TransperancyY", new Vector4(-5.5f, transpYTop, 0f, 0f));
            Style.Instance.style.chaptersMatBottomLocked.SetVector("_TransperancyY", new Vector4(-5.5f, transpYTop, 0f, 0f));

            yield return null;
        }

        // Shadows and the top material's bottom alpha drop to zero while the chapters switch to
        // Open, then return over one second; Mathf.Lerp clamps, so they finish exactly at 0.25 and
        // the starting alpha.
        Light sun = FindObjectOfType(typeof(Light)) as Light;
        sun.shadowStrength = 0f;

        Color color = Style.Instance.style.chaptersMatTop.GetColor("_ColorBottom");
        float startAlpha = color.a;
        color.a = 0f;
        Style.Instance.style.chaptersMatTop.SetColor("_ColorBottom", color);

        for (int i = 0; i < chapters.Length; i++) {
            // Only the chapter the selector shows gets true as the second argument.
            chapters[i].SetState(ChapterState.Open, chapterSelector.GetActiveChapter() == i);
        }

        progress = 0f;
        while (progress < 1f) {
            progress += Time.deltaTime;
            sun.shadowStrength = Mathf.Lerp(0f, 0.25f, progress);

            color.a = Mathf.Lerp(0f, startAlpha, progress);
            Style.Instance.style.chaptersMatTop.SetColor("_ColorBottom", color);

            yield return null;
        }

    }

    public void StickUnlockButtons()
    {
        // The parent checks make repeated calls from successive scroll frames do nothing after the
        // first.
        if (unlockButtons && unlockButtons.transform.parent == null)
        {
            unlockButtons.transform.parent = chapterSelector.scrollable; //setup to chapterSelector's scrollable object
            unlockButtons.transform.localPosition = new Vector3(lockedChaptersFrom * chapterSelector.distanceBetweenChapters, 0, 0);
        }
    }

    public void ReleaseUnlockButtons()
    {
        if (unlockButtons && unlockButtons.transform.parent != null)
        {
            unlockButtons.transform.parent = null;
            // Once unparented, the buttons keep their y and z and take this object's x.
            unlockButtons.transform.position = new Vector3(transform.position.x, unlockButtons.transform.localPosition.y, unlockButtons.transform.position.z);
        }
    }
}
