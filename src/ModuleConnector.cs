/*
 * A water connector on a shape: flags mark a source, final or valve exit, and it finds the water
 * animation and filling under its parent so GetWaterLevel can query the level at this connector.
 * Editor gizmos draw its axes and, with debug on, its instance id.
 */
using System;
using VoxelBusters.DesignPatterns;
using UnityEngine;
using Water;

public class ModuleConnector : MonoBehaviour
{
    public WaterStateEnum WaterState;
    public bool IsStarter;
    public bool IsFinal;
    public bool InRotating;

    public bool IsValve {get ; set;}

    public ModuleConnectorType type;

    public Waterfall waterfall;
    [NonSerialized]
    public Water.WaterMeshAnim waterMeshAnim;
    [NonSerialized]
    public WaterFilling waterFilling;

    public bool debug;

    void Awake()
    {
        // Searches from the parent, so the connector must have a parent, and the first matching
        // component found there is used.
        waterMeshAnim = transform.parent.GetComponentInChildren<Water.WaterMeshAnim>();
        waterFilling = transform.parent.GetComponentInChildren<WaterFilling>();
    }

    private void OnDrawGizmos()
    {
        float length = 0.5f;
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward*length);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position - transform.right * length);
        Gizmos.DrawLine(transform.position, transform.position + transform.right * length);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + Vector3.up * length);

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.05f);
        if (debug)
        {
            TextGizmo.Draw(transform.position, GetInstanceID().ToString());
        }
    }

    public float GetWaterLevel()
    {
        // The connector type's enum value is the index passed to the water animation.
        return waterMeshAnim.GetWaterLevelForConnector((int)type);
    }
}
