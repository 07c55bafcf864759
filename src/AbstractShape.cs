/*
 * Base for pipe pieces: links a piece to its water animation and filling, raises rotate start and
 * finish events to subscribers, and finds its water exits as ModuleConnector components in its
 * hierarchy.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;
using Water;

public abstract class AbstractShape : MonoBehaviour
{
    public delegate void RotateFinishDelegate(Shape shape);

    public delegate void RotateStartDelegate(Shape shape);

    public ShapeTypeEnum ShapeType;

    public Water.WaterMeshAnim RefWaterAnim;
    public WaterFilling waterFilling;

    public event RotateFinishDelegate RotateFinishEvent;

    public event RotateStartDelegate RotateStartEvent;

    public virtual void FinishRotateEvent(Shape shape)
    {
        if (RotateFinishEvent != null)
            RotateFinishEvent(shape);
    }

    public virtual void StartRotateEvent(Shape shape)
    {
        if (RotateStartEvent != null)
            RotateStartEvent(shape);
    }

    /// <summary>
    /// Hierarchy order decides exits[0] and exits[1], which cells compare to flag the source or
    /// final exit.
    /// </summary>
    public virtual ModuleConnector[] GetExits()
    {
        return GetComponentsInChildren<ModuleConnector>();
    }
}
