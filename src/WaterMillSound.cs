/*
 * Starts the water-mill sound loop at Start, except in the generation room.
 */
using UnityEngine;

public class WaterMillSound : MonoBehaviour
{
    void Start()
    {
        if (!GameManager.Instance.IsGenerationRoom)
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterMill);
    }
}
