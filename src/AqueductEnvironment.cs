/*
 * Ties one aqueduct piece's water to level events: isIn marks a piece that starts filled, the rest
 * fill on a win and drain on restart, and a loss in LimitedWater mode drains the piece whatever
 * isIn is.
 */
using UnityEngine;

public class AqueductEnvironment : MonoBehaviour
{
    AbstractShape shape;
    [SerializeField]
    bool isIn = false;

    void Awake()
    {
        // Runs before any level event can reach the handlers, which rely on shape and its water
        // references being present.
        shape = GetComponent<AbstractShape>();
        if (shape != null && shape.RefWaterAnim != null)
            shape.RefWaterAnim.startFilled = isIn;
    }

    // Subscribes again each time the piece is enabled.
    void OnEnable()
    {
        GameManager.Instance.GameWinEvent += OnLevelPassed;
        GameManager.Instance.RestartEvent += OnLevelRestart;
        GameManager.Instance.GameLooseEvent += OnLevelLoose;
    }

    /// <summary>
    /// Unsubscribes on disable to match the OnEnable subscriptions; GameManager.Instance must still
    /// exist here.
    /// </summary>
    private void OnDisable()
    {
        GameManager.Instance.GameWinEvent -= OnLevelPassed;
        GameManager.Instance.RestartEvent -= OnLevelRestart;
        GameManager.Instance.GameLooseEvent -= OnLevelLoose;
    }

    public void OnLevelPassed()
    {
        if (!isIn)
            shape.waterFilling.Fill();
    }

    public void OnLevelRestart()
    {
        // Puts the piece back to its start state: drained unless isIn, filled if isIn.
        if (!isIn)
            shape.waterFilling.Drain();
        else shape.RefWaterAnim.SetFilled();
    }

    public void OnLevelLoose()
    {
        if (GameManager.Instance.gameModeManager.GameMode == GameModesEnum.LimitedWater)
        {
            shape.waterFilling.Drain();
        }
    }
}
