/*
 * Plays a pulse on animObject by scaling its start scale with a style curve over a style duration;
 * Pulse stops any running pulse before starting a new one, so two never fight over the scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Indicator : MonoBehaviour
{
    [SerializeField] 
    protected Transform animObject;
    
    protected Vector3 originalScale;
    protected IEnumerator animation;

    protected virtual void Start()
    {
        // Captured once in Start, so a Pulse before Start multiplies a zero vector.
        originalScale = animObject.localScale;
    }

    protected void Pulse()
    {
        StopOldAndStartNew();
    }

    protected void StopOldAndStartNew()
    {
        if (animation != null) StopCoroutine(animation);
        animation = PulseAnim();
        StartCoroutine(animation);
    }

    protected IEnumerator PulseAnim()
    {
        float progress = 0;

        while (progress < Style.Instance.style.indicatorPulseDuration)
        {
            progress += Time.smoothDeltaTime;
            float animValue =
                Style.Instance.style.indicatorPulseCurve.Evaluate(progress / Style.Instance.style.indicatorPulseDuration);
            animObject.localScale = originalScale * animValue;
            yield return null;
        }
    }
}
