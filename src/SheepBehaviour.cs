/*
 * Animates a grazing sheep: it switches between walking and resting on a random timer, turns its
 * body in smooth roughly one-second turns, and turns fully around when it leaves a trigger area.
 * Start gives each sheep a random offset of 0.1 to 0.9 for the animation cycle and delays its
 * first turn and its first walk toggle, so a herd is out of step. All behaviour runs in
 * coroutines, which OnTriggerExit stops and starts again.
 */
using UnityEngine;
using System.Collections;

public class SheepBehaviour : MonoBehaviour {

    private Animator animator;
    private AnimatorStateInfo animatorStateInfo;

    public bool canWalk = false;
    private bool letsWalk = false;
    private int canWalkHash = Animator.StringToHash("move");
    private int stopHash = Animator.StringToHash("stop");
    private int cycleOffsetHash = Animator.StringToHash("cycle_offset");
    private IEnumerator toWalkOrNot;

    void Start()
    {
        animator = GetComponent<Animator>();
        // Integer Random.Range excludes the upper bound, so offset is 1 to 9 and the first walk
        // decision comes 1 to 9 seconds later.
        var offset = Random.Range(1, 10);
        animator.SetFloat(cycleOffsetHash, offset / 10f);
        StartCoroutine(Turn(offset / 10f, false));
        toWalkOrNot = ToWalkOrNotToWalk(offset);
        StartCoroutine(toWalkOrNot);
    }

    void OnTriggerExit(Collider other)
    {
        letsWalk = false;
        animator.SetTrigger(stopHash);
        animator.ResetTrigger(canWalkHash);
        // Stopping every coroutine cancels any turn in progress before the about-face, and the
        // walk loop starts again after 5 seconds.
        StopAllCoroutines();
        StartCoroutine(Turn(0, true));
        toWalkOrNot = ToWalkOrNotToWalk(5);
        StartCoroutine(toWalkOrNot);
    }

    void OnTriggerEnter(Collider other)
    {
        
    }

    void OnTriggerStay(Collider other)
    {

    }

    IEnumerator ToWalkOrNotToWalk(float offset)
    {
        yield return new WaitForSeconds(offset);
        while (true)
        {
            var wasWalking = letsWalk;
            // With canWalk false this is always false, so the sheep only rests; otherwise walk and
            // rest alternate.
            letsWalk = (canWalk ? !letsWalk : canWalk);
            // A walk lasts 4 to 7 seconds and a rest 12 to 23, as the integer upper bound is
            // excluded.
            var rand = Random.Range(letsWalk ? 4:12, letsWalk ? 8:24);
            animator.ResetTrigger(letsWalk ? stopHash :canWalkHash);
            animator.SetTrigger(letsWalk ? canWalkHash:stopHash);
            // A turn starts a walk, or a rest, whose turns then go on by themselves; a rest that
            // follows a rest keeps the turns it has.
            if (letsWalk || wasWalking)
                StartCoroutine(Turn(0, false));
            yield return new WaitForSeconds(rand);
        }
    }

    IEnumerator Turn(float delay, bool leavingPasture)
    {
        yield return new WaitForSeconds(delay);
        // Integer range gives -90 to 89 degrees; the turn spans that many degrees over about one
        // second.
        var randRotation = Random.Range(-90, 90);
        if (leavingPasture)
        {
            var coinFlip = Random.Range(0, 2);
            randRotation = coinFlip == 0 ? -180 : 180;
        }
        var progress = 0f;
        var newRot = transform.localEulerAngles;
        while(progress < 1)
        {
            // Progress goes up by frame time until it reaches 1, so the rotation per frame is
            // randRotation scaled by that frame's time.
            progress += Time.smoothDeltaTime;
            newRot.z += Time.smoothDeltaTime * randRotation;
            transform.localEulerAngles = newRot;
            yield return null;
        }
        // An idle sheep keeps turning every 1 to 3 seconds, one turn after another, until it
        // walks.
        if (!letsWalk && !leavingPasture)
        {
            StartCoroutine(Turn(Random.Range(1,4), false));
        }
    }
}
