/*
 * Drives a level's scenery from GameManager events: on a win it plays the listed animations and
 * invokes the Inspector-set onLevelPassed event, on restart it rewinds them, and on a loss it only
 * invokes onLevelLoose. It subscribes in Start and unsubscribes in OnDisable, so
 * GameManager.Instance must exist at both times.
 */
using UnityEngine;
using UnityEngine.Events;

public class LevelEnvironmentScript : MonoBehaviour
{
    [SerializeField] 
    [Tooltip("Animations to start after level has been passed")]
    private Animation[] animations;

    [SerializeField]
    UnityEvent onGameInit;
    [SerializeField]
    UnityEvent onLevelPassed;
    [SerializeField]
    UnityEvent onLevelRestart;
    [SerializeField]
    UnityEvent onLevelLoose;

    /// <summary>
    /// Set by the first win and never cleared here, so every later restart rewinds the animations.
    /// </summary>
    private bool wasPassed;

    private void Start()
    {
        GameManager.Instance.GameWinEvent += OnLevelPassed;
        GameManager.Instance.RestartEvent += OnLevelRestart;
        GameManager.Instance.GameLooseEvent += OnLevelLoose;

        RewindAnimation();
    }

    public void OnLevelPassed() 
    {
        wasPassed = true;

        foreach (Animation anim in animations)
        {
            anim.Play();
        }

        if(onLevelPassed != null)
        {
            onLevelPassed.Invoke();
        }
    }

    public void OnLevelRestart()
    {
        if (wasPassed)
        {
            RewindAnimation();
        }

        if (onLevelRestart != null)
        {
            onLevelRestart.Invoke();
        }
    }

    public void OnLevelLoose()
    {
        if (onLevelLoose != null)
        {
            onLevelLoose.Invoke();
        }
    }

    public void OnGameInit()
    {
        if (onGameInit != null)
        {
            onGameInit.Invoke();
        }
    }

    /// <summary>
    /// Rewind, Play, Sample, then Stop applies each animation's first frame to the object and
    /// leaves it still, resetting the pose without running the clip.
    /// </summary>
    private void RewindAnimation() 
    {
        foreach (Animation anim in animations)
        {
            anim.Rewind();
            anim.Play();
            anim.Sample();
            anim.Stop();
        }
    }

    private void OnDisable() 
    {
        GameManager.Instance.GameWinEvent -= OnLevelPassed;
        GameManager.Instance.RestartEvent -= OnLevelRestart;
        GameManager.Instance.GameLooseEvent -= OnLevelLoose;
    }
}
