using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Covers the sky with clouds while scenes change and clears it again; SkyBecomeClear is raised
/// once the clouds are gone, which is when a level's run starts.
/// </summary>
public class CloudsParticles : MonoBehaviour
{
    public static CloudsParticles Instance;

    public event Action SkyBecomeClear;

    [SerializeField]
    private float clearDuration = 1f;

    private ParticleSystem clouds;
    private bool covered;
    private Coroutine clearing;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        clouds = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Covers the sky; a clearing still under way is called off.
    /// </summary>
    public void StartParticles()
    {
        if (clearing != null)
        {
            StopCoroutine(clearing);
            clearing = null;
        }
        if (covered)
            return;

        covered = true;
        clouds.Play();
        SoundManager.Instance.PlaySound(AudioClipEnum.CloudsIn);
    }

    /// <summary>
    /// Clears a covered sky; a second call while it clears does nothing, so the sky clears once.
    /// </summary>
    public void StopParticles()
    {
        if (!covered)
            return;

        covered = false;
        clouds.Stop();
        clearing = StartCoroutine(ClearSky());
    }

    IEnumerator ClearSky()
    {
        yield return new WaitForSeconds(clearDuration);
        clearing = null;
        if (SkyBecomeClear != null)
            SkyBecomeClear();
    }
}
