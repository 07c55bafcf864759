/*
 * A level button on the 3D menu whose look and clickability follow a LevelStateEnum. SetState
 * stores the state and UpdateState picks the normal and pressed sprites for this levelNumber from
 * the shared style, the color, the stars and whether the button pulses. Only the Open state starts
 * the pulse coroutine, and every state change stops it first. A click passes the chapter and level
 * to LevelLoader.StartLevel. With debug on, a click instead cycles the button through its states.
 */
using UnityEngine;
using System.Collections;
using VoxelBusters.DesignPatterns;

public class MenuLevelButton : UI.Button3D
{
    #region debug
    public bool debug;
    int debugCounter;
    #endregion

    public int chapterNumber;
    public int levelNumber;
    [System.NonSerialized]
    public LevelStateEnum buttonState = LevelStateEnum.Locked;
    /// <summary>
    /// starsCount stays at its default here; stars are shown only through starsRenderer.
    /// </summary>
    int starsCount;
    public Sprite[] starsSprites;

    SpriteRenderer starsRenderer;
    protected Vector3 originalScale;

    protected IEnumerator animation;

    public override void Awake()
    {
        base.Awake();
        // Child 1 of this transform must carry the stars SpriteRenderer.
        starsRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>(); // renderer for stars layer
        // Captured once so the pulse always scales from, and StopPulseAnimation always returns to,
        // the resting size.
        originalScale = transform.localScale;
    }

    /// <summary>
    /// Each case passes the same state to SetState; star states also set their star count, and
    /// Passed clears the stars.
    /// </summary>
    public void SetSavedState(LevelStateEnum state)
    {
        switch (state)
        {
            case LevelStateEnum.Locked:
                SetState(state);
                break;
            case LevelStateEnum.Open:
                SetState(state);
                break;
            case LevelStateEnum.Passed:
                SetState(state);
                SetStars(0);
                break;
            case LevelStateEnum.OneStar:
                SetState(state);
                SetStars(1);
                break;
            case LevelStateEnum.TwoStars:
                SetState(state);
                SetStars(2);
                break;
            case LevelStateEnum.ThreeStars:
                SetState(state);
                SetStars(3);
                break;
        }
    }

    public void SetState(LevelStateEnum state)
    {
        buttonState = state;
        UpdateState();
    }

    public void SetStars(int count)
    {
        if(count != 0)
        {
            // Counts 1 to 3 pick starsSprites[0] to [2]; 0 clears the sprite.
            starsRenderer.sprite = starsSprites[count - 1];
        }
        else
        {
            starsRenderer.sprite = null;
        }
    }

    private void UpdateState()
    {
        // Stopped first so a button leaving the Open state never keeps pulsing.
        StopPulseAnimation();

        switch (buttonState)
        {
            case LevelStateEnum.Locked:
                clickable = false;
                normalRenderer.sprite = GetSprite(LevelStateEnum.Locked);
                normalRenderer.color = Style.Instance.style.button3DDisabled;
                SetStars(0);
                break;
            case LevelStateEnum.Open:
                clickable = true;
                normalRenderer.sprite = GetSprite(LevelStateEnum.Open);
                // Open shows the normal sprite and uses the passed sprite when pressed; passed and
                // star states swap the two.
                pressedRenderer.sprite = GetSprite(LevelStateEnum.Passed);
                normalRenderer.color = Style.Instance.style.button3DNormal;
                SetStars(0);
                StartPulseAnimation();
                break;
            case LevelStateEnum.Passed:
                clickable = true;
                normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
                pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
                normalRenderer.color = Style.Instance.style.button3DNormal;
                SetStars(0);
                break;
            case LevelStateEnum.OneStar:
                clickable = true;
                normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
                pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
                normalRenderer.color = Style.Instance.style.button3DNormal;
                SetStars(1);
                break;
            case LevelStateEnum.TwoStars:
                clickable = true;
                normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
                pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
                normalRenderer.color = Style.Instance.style.button3DNormal;
                SetStars(2);
                break;
            case LevelStateEnum.ThreeStars:
                clickable = true;
                normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
                pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
                normalRenderer.color = Style.Instance.style.button3DNormal;
                SetStars(3);
                break;
        }
    }

    private Sprite GetSprite(LevelStateEnum state)
    {
        switch (state)
        {
            case LevelStateEnum.Open:
                // The style's sprite arrays are indexed by levelNumber, so each must hold an entry
                // for every level number in use.
                return Style.Instance.style.levelsNormalSprites[levelNumber];
            case LevelStateEnum.Passed:
                return Style.Instance.style.levelsPassedSprites[levelNumber];
            case LevelStateEnum.Locked:
            default:
                return Style.Instance.style.levelsLockedSprites[levelNumber];
        }
    }

    protected override void OnMouseDown()
    {
        if (clickable)
        {
            base.OnMouseDown();
        }
    }

    protected override void OnMouseUp()
    {
        if (clickable)
        {
            base.OnMouseUp();
        }
    }

    protected override void OnMouseUpAsButton()
    {
        // SaveManager.Instance.debug also lets a click through on a button that is not clickable.
        if (clickable || SaveManager.Instance.debug)
        {
            StopPulseAnimation();

            // debug logic
            if (debug)
            {
                // The counter starts at 0, so the first click shows Passed, then OneStar,
                // TwoStars, ThreeStars, then Open, and the cycle repeats every 5 clicks.
                debugCounter = (debugCounter + 1) % 5;
                switch (debugCounter)
                {
                    case 0:
                        SetState(LevelStateEnum.Open);
                        break;
                    case 1:
                        SetState(LevelStateEnum.Passed);
                        break;
                    case 2:
                        SetState(LevelStateEnum.OneStar);
                        break;
                    case 3:
                        SetState(LevelStateEnum.TwoStars);
                        break;
                    case 4:
                        SetState(LevelStateEnum.ThreeStars);
                        break;
                }
            }
            else // normal logic
            {
                // Cleared before StartLevel so a second click can't start the level again.
                clickable = false;
                LevelLoader.Instance.StartLevel(transform, chapterNumber, levelNumber);
            }

            // Ends the press through the base handler in both branches.
            base.OnMouseUp();

        }

    }
    
	
    protected void StartPulseAnimation()
    {
        StopOldAndStartNew();
    }
    protected void StopPulseAnimation()
    {
        if(animation != null)
        {
            StopCoroutine(animation);
            // Restores the resting size, since the coroutine may stop mid-pulse.
            transform.localScale = originalScale;
        }
    }
    protected void StopOldAndStartNew()
    {
        if(animation != null)
        {
            StopCoroutine(animation);
        }
        animation = PulseAnim();

        StartCoroutine(animation);
    }

    protected IEnumerator PulseAnim()
    {
        float progress = 0f;

        // One pulse lasts as long as the time of the curve's last key.
        float duration = Style.Instance.style.buttonPulseCurve.keys[Style.Instance.style.buttonPulseCurve.keys.Length - 1].time;
        while (progress < duration)
        {
            progress += Time.smoothDeltaTime;
            float animValue = Style.Instance.style.buttonPulseCurve.Evaluate(progress);
            transform.localScale = originalScale * animValue;

            // At the end of each pulse, progress resets and the coroutine waits 2 seconds, so the
            // pulse repeats until stopped.
            if(progress >= duration)
            {
                progress = 0f;
                yield return new WaitForSeconds(2);
            }
            yield return null;
        }
    }


}
