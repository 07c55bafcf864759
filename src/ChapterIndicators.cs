/*
 * Highlights one entry in a row of chapter indicators and slides the row so that entry sits where
 * the row's origin was. Each indicator transform holds two TextMesh children: a normal one at
 * index 0 and a selected one at index 1. Awake gathers them into two lists that share indices with
 * the indicators array. SetChapter stores the chapter, then either applies the final look at once
 * through FocusChapterIndicator or runs TransitionToChapter as a coroutine. Before starting a new
 * transition it stops the one still running, so two never drive the same colors and position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChapterIndicators : MonoBehaviour
{
    public AnimationCurve easeCurve;
    public float scrollSpeed = 1f;

    /// <summary>
    /// Index into indicators and both TextMesh lists, written by SetChapter before either path
    /// reads it, so it must lie within 0 to indicators.Length - 1.
    /// </summary>
    private int chapter;
    /// <summary>
    /// Handle to the running transition coroutine, kept so the next animated SetChapter can stop it
    /// first.
    /// </summary>
    private IEnumerator transition;

    /// <summary>
    /// Row position captured in Awake; targets are measured from it rather than from the current
    /// position, so repeated moves don't add up.
    /// </summary>
    private Vector3 originalPos;

    private Color colorNormal;
    private Color colorSelected;

    [SerializeField]
    private Transform[] indicators;
    /// <summary>
    /// Entry i is child 0 of indicators[i]; the selected list below holds child 1.
    /// </summary>
    private List<TextMesh> indicatorsNormalState = new List<TextMesh>();
    private List<TextMesh> indicatorsSelectedState = new List<TextMesh>();

    private float textSizeNormal = 0.04f;
    private float textSizeSelected = 0.07f;

    /// <summary>
    /// Scale for unfocused indicators; the focused one grows to selectedScale.
    /// </summary>
    private Vector3 normalScale = new Vector3(0.58f, 0.58f, 0.58f);
    private Vector3 selectedScale = Vector3.one;

    void Awake()
    {
        originalPos = transform.localPosition;

        // Both colors come from the shared style, and colorNormal also serves as the test for
        // whether an indicator is already unfocused.
        colorNormal = Style.Instance.style.button3DDisabled;
        colorSelected = Style.Instance.style.button3DNormal;

        for (int i = 0; i < indicators.Length; i++)
        {
            indicatorsNormalState.Add(indicators[i].GetChild(0).GetComponent<TextMesh>());
            indicatorsSelectedState.Add(indicators[i].GetChild(1).GetComponent<TextMesh>());
        }
    }

    public void SetChapter(int chapterNumber, bool animated)
    {
        chapter = chapterNumber;

        if (animated)
        {
            if (transition != null)
            {
                StopCoroutine(transition);
            }
            transition = TransitionToChapter();
            StartCoroutine(transition);
        }
        else
        {
            FocusChapterIndicator();
        }
    }

    private void FocusChapterIndicator()
    {
        Color transparent = new Color(1, 1, 1, 0f);

        List<int> prevChapters = new List<int>();
        // Any other indicator whose normal text is not in colorNormal was focused before and gets
        // reset to the unfocused look.
        for(int i = 0; i < indicatorsNormalState.Count; i++)
        {
            if(i != chapter && indicatorsNormalState[i].color != colorNormal)
            {
                prevChapters.Add(i);
            }
        }

        for(int i = 0; i < prevChapters.Count; i++)
        {
            indicatorsSelectedState[prevChapters[i]].color = transparent;
            indicatorsSelectedState[prevChapters[i]].transform.localScale = normalScale;

            indicatorsNormalState[prevChapters[i]].color = colorNormal;
            indicatorsNormalState[prevChapters[i]].transform.localScale = normalScale;
        }

        // The focused indicator shows its selected text and hides its normal text, both at full
        // scale.
        indicatorsSelectedState[chapter].color = colorSelected;
        indicatorsSelectedState[chapter].transform.localScale = selectedScale;

        indicatorsNormalState[chapter].color = transparent;
        indicatorsNormalState[chapter].transform.localScale = selectedScale;


        // Example: originalPos.x 0 and indicator 2 at local x 0.3 give row x -0.3.
        Vector3 to = transform.localPosition;
        // Uses the local x of the indicator, as the animated path does.
        to.x = originalPos.x - indicators[chapter].transform.localPosition.x;
        transform.localPosition = to;
    }

    IEnumerator TransitionToChapter()
    {
        Color transparent = new Color(1, 1, 1, 0f);

        Vector3 from = transform.localPosition;
        Vector3 to = transform.localPosition;
        // Same target as the instant path.
        to.x = originalPos.x - indicators[chapter].transform.localPosition.x;

        List<int> prevChapters = new List<int>();
        for (int i = 0; i < indicatorsNormalState.Count; i++)
        {
            // Chooses which indicators fade back to unfocused, mirroring the selection test in
            // FocusChapterIndicator.
            if (i != chapter && indicatorsSelectedState[i].color != colorNormal)
            {
                prevChapters.Add(i);
            }
        }

        float progress = 0f;
        float easeValue = 0f;

        // progress grows by scrollSpeed per second, so at scrollSpeed 1 the move takes about one
        // second; easeCurve reshapes it before each lerp.
        while (progress < 1f)
        {
            progress += scrollSpeed * Time.deltaTime;
            easeValue = easeCurve.Evaluate(progress);
            transform.localPosition = Vector3.Lerp(from, to, easeValue);

            for (int i = 0; i < prevChapters.Count; i++)
            {
                // These lerps start from the current value each frame, so the fade compounds and
                // settles ahead of easeValue alone.
                indicatorsSelectedState[prevChapters[i]].color = Color.Lerp(indicatorsSelectedState[prevChapters[i]].color, transparent, easeValue);
                indicatorsSelectedState[prevChapters[i]].transform.localScale = Vector3.Lerp(indicatorsNormalState[prevChapters[i]].transform.localScale, normalScale, easeValue);

                indicatorsNormalState[prevChapters[i]].color = Color.Lerp(indicatorsNormalState[prevChapters[i]].color, colorNormal, easeValue);
                indicatorsNormalState[prevChapters[i]].transform.localScale = Vector3.Lerp(indicatorsNormalState[prevChapters[i]].transform.localScale, normalScale, easeValue);
            }

            // The new chapter's values are lerped from fixed endpoints, so they follow easeValue
            // exactly.
            indicatorsSelectedState[chapter].color = Color.Lerp(transparent, colorSelected, easeValue);
            indicatorsSelectedState[chapter].transform.localScale = Vector3.Lerp(normalScale, selectedScale, easeValue);

            indicatorsNormalState[chapter].color = Color.Lerp(indicatorsNormalState[chapter].color, transparent, easeValue);
            indicatorsNormalState[chapter].transform.localScale = Vector3.Lerp(normalScale, selectedScale, easeValue);
            
            yield return null;
        }
    }
}
