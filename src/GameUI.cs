/*
 * Sends the player back to the menu through LevelLoader when its click handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    public void OnClickBackToMesh()
    {
        LevelLoader.Instance.BackToMenu();
    }

}
