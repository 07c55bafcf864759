/*
 * Holds the shared look-and-feel settings as an asset: colours, sprites, materials, animation
 * curves and timings for buttons, level buttons, chapters, stars, camera, dialogs, game mode
 * indicators, water filling and tutorial. It has no logic; other scripts read its public fields.
 */
using UnityEngine;

public class StyleScriptableObject : ScriptableObject
{
    [Header("Buttons")]
    public float pressedScale;
    public Color buttonNormal;
    public Color buttonPressed;

    [Header("Buttons 3D")]
    public AnimationCurve buttonsCurve;
    public Color button3DNormal;
    public Color button3DPressed;
    public Color button3DDisabled;

    public float buttonsAnimDuration;
    public float deltaPress;
    public AnimationCurve buttonPulseCurve;

    [Header("Level buttons")]
    public Sprite[] levelsNormalSprites;
    public Sprite[] levelsPassedSprites;
    public Sprite[] levelsLockedSprites;

    [Header("Chapters")]
    public float lightAttenuationOpen;
    public float lightAttenuationLocked;
    public Material chaptersMatTop;
    public Material chaptersMatBottom;

    public Material chaptersMatTopLocked;
    public Material chaptersMatBottomLocked;

    [Header("Stars")]
    public AnimationCurve starsInCurve;
    public float singleStarAnimDuration;

    [Header("Camera")]
    public float cameraAnimDuration;

    [Header("Game Mode Indicators")]
    public AnimationCurve indicatorPulseCurve;
    public float indicatorPulseDuration;

    [Header("Water filling")]
    public float speedIn = 1;
    public float speedOut = 1;
    /// <summary>
    /// The hidden water heights are kept proportional: yAtFullFilled is 0.05, so 75%, 50% and 25%
    /// give 0.0375, 0.025 and 0.0125. yBecomeVisible, 0.016, lies just above the 25% height.
    /// </summary>
    [HideInInspector]
    public float yAtFullFilled = 0.05f;
    [HideInInspector]
    public float yBecomeVisible = 0.016f;
    [HideInInspector]
    public float yAt75pFill = 0.0375f;
    [HideInInspector]
    public float yAt50pFill = 0.025f;
    [HideInInspector]
    public float yAt25pFill = 0.0125f;

    [Header("Dialogs")]
    public float dialogDelay;

    [Header("Show/Hide animations")]
    public AnimationCurve hideCurve;
    public AnimationCurve showCurve;

    [Header("Tutorial")]
    public AnimationCurve tutorialPulseCurve;
}
