/*
 * Looks up two ParticleSystem components, one on this object and one found by
 * GetComponentInChildren, which also searches this object; MoveToLevel routes to StartEmission.
 */
using UnityEngine;

public class LightShaftsController : MonoBehaviour
{

    ParticleSystem projector;
    ParticleSystem lightshafts;


    void Awake()
    {
        projector = GetComponent<ParticleSystem>();
        lightshafts = GetComponentInChildren<ParticleSystem>();
    }

    public void OnMoveToChapter(int chapter)
    {

    }

    public void MoveToLevel(int chapter, int level)
    {
        StartEmission();
    }

    void StartEmission()
    {
    }

    void StopEmission()
    {
    }
}
