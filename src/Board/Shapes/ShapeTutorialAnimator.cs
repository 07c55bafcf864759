using System.Collections;
using UnityEngine;

namespace Board.Shapes
{
    /// <summary>
    /// Pulses a piece's scale by style.tutorialPulseCurve, over and over, to show the player which
    /// piece to turn.
    /// </summary>
    public class ShapeTutorialAnimator : MonoBehaviour
    {
        private Vector3 originalScale;
        private IEnumerator pulse;

        public void StartPulseAnimation()
        {
            StopImmediatelyPulseAnimation();
            originalScale = transform.localScale;
            pulse = Pulse();
            StartCoroutine(pulse);
        }

        /// <summary>
        /// Stops at once and gives the piece back its own scale.
        /// </summary>
        public void StopImmediatelyPulseAnimation()
        {
            if (pulse == null)
                return;

            StopCoroutine(pulse);
            pulse = null;
            transform.localScale = originalScale;
        }

        private IEnumerator Pulse()
        {
            AnimationCurve curve = Style.Instance.style.tutorialPulseCurve;
            float duration = curve.keys[curve.keys.Length - 1].time;
            float progress = 0;
            while (true)
            {
                progress = Mathf.Repeat(progress + Time.deltaTime, duration);
                transform.localScale = originalScale * curve.Evaluate(progress);
                yield return null;
            }
        }
    }
}
