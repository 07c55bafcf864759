using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;
using VoxelBusters.DesignPatterns;
using Random = UnityEngine.Random;

/// <summary>
/// Shows the end-of-level dialog for a win or a loss. It sets the localized title and a "roman
/// chapter - level n" caption, then triggers the Animator's show trigger after a delay. On a win,
/// it also reveals the earned stars one by one. The restart and continue buttons forward to
/// GameManager, cancel any pending show coroutines, hide the stars and trigger the hide animation.
/// </summary>
public class GameOverDialog : MonoBehaviour
{
    public GameManager gameManager;
    [SerializeField]
    private GameObject starsBg;
    /// <summary>
    /// Stars shown on the last win, which HideStars uses to know how many children to hide.
    /// </summary>
    private int starsCount;

    [SerializeField]
    private Text title;
    [SerializeField]
    private Text chapterAndLevel;

    private Animator animator;
    private RectTransform rectTransform;
    private Vector3 originalPosition;
    private Button[] buttons;

    /// <summary>
    /// Hashed trigger names for the Animator, computed once per instance.
    /// </summary>
    private int show = Animator.StringToHash("show");
    private int hide = Animator.StringToHash("hide");

    private void Start()
    {
        animator = GetComponent<Animator>();
        rectTransform = GetComponent<RectTransform>();
        originalPosition = rectTransform.localPosition;
        buttons = GetComponentsInChildren<Button>();
    }

    public void OnClickRestart(Button button)
    {
        // Restart checks gameManager for null, but Continue calls it directly.
        if (gameManager)
        {
            gameManager.OnClickRestart();
        }

        // Stopping all coroutines cancels a pending Show or ShowStars, so a delayed dialog cannot
        // reappear after it has been dismissed.
        StopAllCoroutines();
        HideStars();
        Hide();
    }

    public void OnClickContinue(Button button)
    {
        gameManager.OnClickContinue();
        StopAllCoroutines();
        HideStars();
        Hide();
    }

    IEnumerator Show()
    {
        // The last level of a chapter waits three times as long. For example, a dialogDelay of 0.5
        // s becomes 1.5 s.
        float delay = LevelLoader.Instance.IsLastLevelAtChapter ? Style.Instance.style.dialogDelay * 3 : Style.Instance.style.dialogDelay;
        yield return new WaitForSeconds(delay);

        animator.enabled = true;
        // Clearing the opposite trigger keeps a queued hide from firing right after the show.
        animator.ResetTrigger(hide);
        animator.SetTrigger(show);
    }

    private void Hide()
    {
        animator.enabled = true;
        animator.ResetTrigger(show);
        animator.SetTrigger(hide);
    }

    public void ShowWinDialog(int chapter, int level, int pStars)
    {
        // The generation-room scene never shows the win dialog.
        if (SceneManager.GetActiveScene().name == Tags.SCENE_GENERATION_ROOM)
            return;

        starsCount = pStars;
        starsBg.SetActive(true);
        rectTransform.localPosition = originalPosition;
        // Random.Range with int arguments excludes the upper bound, so one of the keys LANG_WIN+0
        // through LANG_WIN+6 is chosen.
        title.text = LanguageManager.Instance.GetTextValue(Tags.LANG_WIN + Random.Range(0, 7));
        // The level index is zero-based, so level 4 is displayed as 5.
        chapterAndLevel.text = Romanizer(chapter) + " - " + LanguageManager.Instance.GetTextValue(Tags.LANG_LEVEL) + " " + (level + 1);
        StartCoroutine(Show());
        StartCoroutine(ShowStars(pStars));
    }

    public void HideStars()
    {
        // Stars are taken from starsBg's children in order, so the first starsCount children must
        // each carry a Star.
        for (int i = 0; i < starsCount; i++)
            starsBg.transform.GetChild(i).GetComponent<Star>().Hide();
    }

    IEnumerator ShowStars(int pStars)
    {
        float delay = LevelLoader.Instance.IsLastLevelAtChapter ? Style.Instance.style.dialogDelay * 3 : Style.Instance.style.dialogDelay;
        // After the dialog delay, one extra star duration passes before each star appears, one
        // duration apart. For example, with a 0.5 s delay, 0.3 s per star and 3 stars, the stars
        // appear at 0.8, 1.1 and 1.4 s.
        WaitForSeconds wait = new WaitForSeconds(Style.Instance.style.singleStarAnimDuration);
        yield return new WaitForSeconds(delay);
        yield return wait;
        for (int i = 0; i < pStars; i++)
        {
            starsBg.transform.GetChild(i).GetComponent<Star>().Show();
            yield return wait;
        }
    }

    public void ShowLooseDialog(int chapter, int level)
    {
        starsBg.SetActive(false);
        Vector3 origin = originalPosition;
        // With the stars panel hidden, the loss dialog sits 100 units higher than its win
        // position.
        origin.y += 100;
        rectTransform.localPosition = origin;
        title.text = LanguageManager.Instance.GetTextValue(Tags.LANG_LOOSE);
        chapterAndLevel.text = Romanizer(chapter) + " - " + LanguageManager.Instance.GetTextValue(Tags.LANG_LEVEL) + " " + (level + 1);
        StartCoroutine(Show());
    }

    public void HideDialog()
    {
        Hide();
    }

    private void ShowAnimEnd()
    {
        foreach (Button button in buttons)
        {
            button.interactable = true;
        }
    }

    /// <summary>
    /// The input is incremented first, so chapter 0 shows as "I". For example, chapter 13 becomes
    /// 14, which is X followed by IV, giving "XIV". A result below 1 gives an empty string.
    /// </summary>
    private string Romanizer(int num)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] strings = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        string returnValue = string.Empty;
        num++;

        for (int i = 0; i < values.Length; i++)
        {
            while (values[i] <= num)
            {
                returnValue += strings[i];
                num -= values[i];
            }
        }

        return returnValue;
    }
}
