using UnityEngine;

/// <summary>
/// The counter on a game-mode sign: the steps or the water left, pulsing at each tick.
/// </summary>
public class GameModeIndicator : Indicator
{
    [SerializeField]
    private TextMesh counter;

    private GameModeManager gameModeManager;

    protected override void Start()
    {
        base.Start();
        gameModeManager = GameManager.Instance.gameModeManager;
        counter.text = gameModeManager.GetMax().ToString();
        gameModeManager.StepTickEvent += OnTick;
        gameModeManager.WaterTickEvent += OnTick;
    }

    void OnDestroy()
    {
        if (gameModeManager != null)
        {
            gameModeManager.StepTickEvent -= OnTick;
            gameModeManager.WaterTickEvent -= OnTick;
        }
    }

    void OnTick(int max, int count)
    {
        // One tick can spend more water than is left; the sign stops at zero.
        counter.text = Mathf.Max(count, 0).ToString();
        Pulse();
    }
}
