/*
 * Places a sign matching the level's game mode under this object at start: one prefab for limited
 * steps, another for limited water, none for any other mode. In the generation room the mode comes
 * from the board's level data; otherwise from the game mode manager. Nothing is placed if either
 * GameManager or BoardManager has no instance.
 */
using UnityEngine;

public class GameModeSigns : MonoBehaviour 
{
    [SerializeField]
    private GameObject stepsSignPrefab;
    [SerializeField]
    private GameObject waterSignPrefab;

    private void Start()
    {
        if (GameManager.Instance != null && BoardManager.Instance != null)
        {
            var gameMode = GameManager.Instance.IsGenerationRoom ? BoardManager.Instance.level.LevelFeatures.GameMode : GameManager.Instance.gameModeManager.GameMode;
            
            switch (gameMode)
            {
                case GameModesEnum.LimitedSteps:
                    // The sign takes this object's position but keeps the prefab's own rotation,
                    // and is parented here.
                    Instantiate(stepsSignPrefab, transform.position, stepsSignPrefab.transform.rotation, transform);
                    break;
                case GameModesEnum.LimitedWater:
                    Instantiate(waterSignPrefab, transform.position, waterSignPrefab.transform.rotation, transform);
                    break;
            }
        }
    }
}
