/*
 * Base for board cells: keeps the shape and link type a subclass applies in SetType, and draws an
 * editor sphere half a unit above each cell.
 */
using System;
using UnityEngine;

public abstract class AbstractCell : MonoBehaviour
{
    [HideInInspector] 
    public ShapeTypeEnum ShapeType;
    [HideInInspector] 
    public LinkTypeEnum LinkType;

    // Start is called before the first frame update
    public void Start()
    {
    }

    public abstract void UpdateShapeType();

    /// <summary>
    /// The base throws, so each cell type the board builds must override this.
    /// </summary>
    public virtual void SetType(ShapeTypeEnum shape, LinkTypeEnum linkType)
    {
        throw new Exception();
    }

    public virtual void OnDrawGizmos()
    {
        Vector3 shift = transform.position;
        shift.y += 0.5f;
        Gizmos.DrawSphere(shift, .25f);
    }
}
