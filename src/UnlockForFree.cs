/*
 * Unlocks all chapters after a hidden tap sequence. The first tap starts StartTimer. The first
 * phase waits up to 3 s, or ends early once the count reaches three. A second 3 s phase then
 * aborts if a fourth tap arrives, and unlocks only if the count is exactly three at the end. For
 * example, taps at 0, 1 and 2 s end the first phase at 2 s, and the unlock happens at about 5 s if
 * no further tap comes.
 */
using System.Collections;
using UnityEngine;
using Firebase.Analytics;

public class UnlockForFree : MonoBehaviour
{
    [SerializeField]
    UnlockButtons unlockButtons;

    private float timer;
    private float counter;

    /// <summary>
    /// The exact tap count needed to unlock, neither more nor fewer.
    /// </summary>
    private int tapsToUnlock = 3;

    void Start()
    {

    }

    public void OnMouseUpAsButton()
    {
        // Only a tap that finds the counter at zero starts the timer.
        if (counter == 0)
        {
            StartCoroutine(StartTimer());
        }
        counter++;
    }

    private IEnumerator StartTimer()
    {
        timer = 0;
        while(timer < 3)
        {
            timer += Time.deltaTime;
            if (counter == tapsToUnlock)
            {
                break;
            }
            yield return null;
        }
        timer = 0;
        while (timer < 3)
        {
            timer += Time.deltaTime;
            if (counter > tapsToUnlock)
            {
                yield break;
            }
            yield return null;
        }
        if (counter == tapsToUnlock)
            UnlockAllChapters();
    }

    private void UnlockAllChapters()
    {
        // Logs the free unlock under the same analytics event used for purchases.
        FirebaseAnalytics.LogEvent("Purchases", "purchase_number", "free");
        unlockButtons.UnlockAllChapters(-1);
    }
}
