using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a level's water: it enters at the source, passes from module to module where their
/// connectors meet, pours a waterfall from a watered open end and finds the exit; a turned piece
/// drains, with every module that got its water only through it.
/// </summary>
public class ConnectionManager : MonoBehaviour
{
    public static ConnectionManager Instance;

    public event Action FinishRotateEvent;
    public event Action WaterFallTurnedOnEvent;
    public event Action WaterFallTurnOffEvent;
    public event Action ExitFoundEvent;
    public event Action ExitLostEvent;
    public event Action WaterConnected;

    /// <summary>
    /// Fill animations under way; WaterFillingAnimationsEventsHandler keeps the count.
    /// </summary>
    [NonSerialized]
    public int waterAnimsCounter;

    public bool IsFinalModuleBeforeLoseFound { get; set; }

    [SerializeField]
    private AfterRotateDust afterRotateDust;

    // Connectors nearer than this to each other sit at the same place.
    private const float samePlace = 0.1f;

    private Dictionary<WaterFilling, ModuleConnector[]> modules;
    private readonly HashSet<ModuleConnector> pouring = new HashSet<ModuleConnector>();
    private bool exitFound;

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
    }

    IEnumerator Start()
    {
        CloudsParticles.Instance.SkyBecomeClear += StartWater;

        // The generation room runs at once, from the frame after the board's modules have started.
        if (GameManager.Instance.IsGenerationRoom)
        {
            yield return null;
            StartWater();
        }
    }

    void OnDisable()
    {
        if (CloudsParticles.Instance != null)
        {
            CloudsParticles.Instance.SkyBecomeClear -= StartWater;
        }
    }

    /// <summary>
    /// The board's modules, each with its connectors; gathered on first use, when the board is
    /// built.
    /// </summary>
    private Dictionary<WaterFilling, ModuleConnector[]> Modules
    {
        get
        {
            if (modules == null)
            {
                modules = new Dictionary<WaterFilling, ModuleConnector[]>();
                foreach (AbstractShape shape in BoardManager.Instance.boardHolder.GetComponentsInChildren<AbstractShape>())
                {
                    modules[shape.waterFilling] = shape.GetExits();
                    shape.RotateStartEvent += OnRotateStart;
                    shape.RotateFinishEvent += OnRotateFinish;
                    shape.RefWaterAnim.ConnectorFilledEvent += OnConnectorFilled;
                }
            }
            return modules;
        }
    }

    /// <summary>
    /// A run starts: water enters the source at its starter connector, and pieces may be turned.
    /// </summary>
    void StartWater()
    {
        foreach (ModuleConnector[] connectors in Modules.Values)
        {
            foreach (ModuleConnector connector in connectors)
            {
                if (connector.IsStarter)
                {
                    connector.WaterState = WaterStateEnum.WaterTurnOn;
                    connector.waterFilling.FillFromConnector(connector);
                }
            }
        }
        GameManager.Instance.gameRunning = true;
    }

    void OnConnectorFilled(ModuleConnector connector, float waterLevelOnConnector)
    {
        if (IsWatered(connector.waterFilling))
            Flow(connector);
    }

    /// <summary>
    /// Water shows at a connector: the module whose connector sits at the same place fills from
    /// there, or from both sides if it has water already; with no such module a waterfall pours,
    /// except at the exit, which is found.
    /// </summary>
    private void Flow(ModuleConnector connector)
    {
        if (connector.WaterState == WaterStateEnum.WaterTurnOn)
            return;

        ModuleConnector other = GetSameConnector(connector);
        if (other != null)
        {
            StopWaterfall(connector);
            if (other.WaterState != WaterStateEnum.WaterTurnOn)
            {
                other.WaterState = WaterStateEnum.WaterTurnOn;
                other.waterFilling.FillFromConnector(other, false);
                if (WaterConnected != null)
                    WaterConnected();
            }
        }
        else if (connector.IsFinal)
        {
            if (!exitFound)
            {
                exitFound = true;
                if (ExitFoundEvent != null)
                    ExitFoundEvent();
            }
        }
        else if (pouring.Add(connector))
        {
            connector.waterFilling.StartWaterFall(connector);
            if (WaterFallTurnedOnEvent != null)
                WaterFallTurnedOnEvent();
        }
    }

    void OnRotateStart(Shape shape)
    {
        foreach (ModuleConnector connector in shape.GetExits())
            connector.InRotating = true;

        DrainCutOff();
    }

    /// <summary>
    /// When the turn ends, water flows in where a connector now meets a watered one, a waterfall
    /// that now meets a connector stops, and a watered connector left open pours.
    /// </summary>
    void OnRotateFinish(Shape shape)
    {
        foreach (ModuleConnector connector in shape.GetExits())
            connector.InRotating = false;

        if (FinishRotateEvent != null)
            FinishRotateEvent();
        if (afterRotateDust != null)
            afterRotateDust.OnRotateFinish(shape);

        float visibleLevel = Style.Instance.style.yBecomeVisible / Style.Instance.style.yAtFullFilled;
        foreach (KeyValuePair<WaterFilling, ModuleConnector[]> module in Modules)
        {
            if (!IsWatered(module.Key))
                continue;
            foreach (ModuleConnector connector in module.Value)
            {
                if (connector.waterMeshAnim.waterLevelPerConnector[(int)connector.type] > visibleLevel)
                    Flow(connector);
            }
        }
    }

    /// <summary>
    /// Drains every watered module that the source no longer reaches through modules taking water
    /// from each other; a module still reached keeps its water but stops taking it from a module
    /// that drained.
    /// </summary>
    private void DrainCutOff()
    {
        HashSet<WaterFilling> fed = new HashSet<WaterFilling>();
        Queue<WaterFilling> queue = new Queue<WaterFilling>();
        foreach (KeyValuePair<WaterFilling, ModuleConnector[]> module in Modules)
        {
            foreach (ModuleConnector connector in module.Value)
            {
                if (connector.IsStarter && connector.WaterState == WaterStateEnum.WaterTurnOn && fed.Add(module.Key))
                    queue.Enqueue(module.Key);
            }
        }
        while (queue.Count > 0)
        {
            foreach (ModuleConnector connector in Modules[queue.Dequeue()])
            {
                ModuleConnector other = GetSameConnector(connector);
                if (other != null && other.WaterState == WaterStateEnum.WaterTurnOn && fed.Add(other.waterFilling))
                    queue.Enqueue(other.waterFilling);
            }
        }

        foreach (KeyValuePair<WaterFilling, ModuleConnector[]> module in Modules)
        {
            if (!fed.Contains(module.Key))
            {
                if (IsWatered(module.Key))
                    Drain(module.Key);
                continue;
            }
            foreach (ModuleConnector connector in module.Value)
            {
                if (connector.WaterState != WaterStateEnum.WaterTurnOn || connector.IsStarter)
                    continue;
                ModuleConnector other = GetSameConnector(connector);
                if (other == null || !fed.Contains(other.waterFilling))
                    connector.WaterState = WaterStateEnum.WaterTurnOff;
            }
        }
    }

    private void Drain(WaterFilling module)
    {
        ModuleConnector inlet = null;
        foreach (ModuleConnector connector in Modules[module])
        {
            if (connector.WaterState == WaterStateEnum.WaterTurnOn)
                inlet = connector;
            connector.WaterState = WaterStateEnum.WaterTurnOff;
            StopWaterfall(connector);

            if (connector.IsFinal && exitFound)
            {
                exitFound = false;
                if (ExitLostEvent != null)
                    ExitLostEvent();
            }
        }
        module.DrainFromConnector(inlet);
    }

    private void StopWaterfall(ModuleConnector connector)
    {
        if (!pouring.Remove(connector))
            return;

        connector.waterFilling.StopWaterFall(connector);
        if (WaterFallTurnOffEvent != null)
            WaterFallTurnOffEvent();
    }

    private bool IsWatered(WaterFilling module)
    {
        foreach (ModuleConnector connector in Modules[module])
        {
            if (connector.WaterState == WaterStateEnum.WaterTurnOn)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The connector of another module at the same place; a turning piece meets nothing.
    /// </summary>
    private ModuleConnector GetSameConnector(ModuleConnector connector)
    {
        if (connector.InRotating)
            return null;

        foreach (KeyValuePair<WaterFilling, ModuleConnector[]> module in Modules)
        {
            if (module.Key == connector.waterFilling)
                continue;
            foreach (ModuleConnector other in module.Value)
            {
                if (!other.InRotating && Vector3.SqrMagnitude(other.transform.position - connector.transform.position) < samePlace * samePlace)
                    return other;
            }
        }
        return null;
    }

    /// <summary>
    /// The water level (0..1) at the other module's connector at this connector's place; -1 when
    /// there is none or it holds no water.
    /// </summary>
    public float GetYAtSameConnector(ModuleConnector connector)
    {
        ModuleConnector other = GetSameConnector(connector);
        if (other == null)
            return -1;

        float level = other.waterMeshAnim.waterLevelPerConnector[(int)other.type];
        return level > 0 ? level : -1;
    }

    /// <summary>
    /// True when modules whose connectors meet lead from the source to the exit now, whether or
    /// not the water has got there.
    /// </summary>
    public bool FindFinalModule()
    {
        HashSet<WaterFilling> reached = new HashSet<WaterFilling>();
        Queue<WaterFilling> queue = new Queue<WaterFilling>();
        foreach (KeyValuePair<WaterFilling, ModuleConnector[]> module in Modules)
        {
            foreach (ModuleConnector connector in module.Value)
            {
                if (connector.IsStarter && reached.Add(module.Key))
                    queue.Enqueue(module.Key);
            }
        }

        bool found = false;
        while (queue.Count > 0 && !found)
        {
            foreach (ModuleConnector connector in Modules[queue.Dequeue()])
            {
                found |= connector.IsFinal;
                ModuleConnector other = GetSameConnector(connector);
                if (other != null && reached.Add(other.waterFilling))
                    queue.Enqueue(other.waterFilling);
            }
        }

        IsFinalModuleBeforeLoseFound = found;
        return found;
    }

    /// <summary>
    /// Every module drains and every waterfall stops; the exit is not found any more.
    /// </summary>
    public void DrainAllWater()
    {
        exitFound = false;
        foreach (WaterFilling module in Modules.Keys)
        {
            if (IsWatered(module))
                Drain(module);
        }
    }
}
