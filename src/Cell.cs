/*
 * Rebuilds an inner board cell's shape child when its type is set, matching prefabs by their Shape
 * component, and flags the farther of two connectors as starter or final for linked cells.
 * BoardManager calls SetType when loading or replacing a cell, and UpdateShapeType reapplies the
 * stored fields.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = System.Object;

public class Cell : AbstractCell
{
    public GameObject[] CellPrefabs;

    private Color GizmoColor;
    private ShapeTypeEnum currentType;

    // Start is called before the first frame update
    private void Start() {
        base.Start();
    }

    public override void UpdateShapeType()
    {
        SetType(ShapeType, LinkType);
    }

    public override void SetType(ShapeTypeEnum pShapeType, LinkTypeEnum linkType)
    {
        ShapeType = pShapeType;
        LinkType = linkType;
        currentType = pShapeType;

        // destroy all childs, if there are some
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Removed from the last index down so each GetChild index is still valid.
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        if (pShapeType != ShapeTypeEnum.Empty)
        {
            // prefab with specified type
            var toInstantiate = CellPrefabs.FirstOrDefault(c => c.GetComponent<Shape>().ShapeType == pShapeType);

            // create and init new instance
            GameObject instance = Instantiate(toInstantiate);
            if (instance != null)
            {
                // Position and rotation are set in world space before parenting, and SetParent
                // keeps them, so the shape lines up with the cell.
                instance.transform.position = gameObject.transform.position;
                instance.transform.rotation = gameObject.transform.rotation;
                instance.transform.SetParent(gameObject.transform);
                
                // setup link properties
                if (LinkType == LinkTypeEnum.Out)
                {
                    var exits = instance.GetComponentInChildren<AbstractShape>().GetExits();
                    // The connector farther from the world origin gets the flag; BoardManager
                    // recomputes these flags from the holder for border cells only, so inner cells
                    // keep these.
                    var byDistance = Vector3.Magnitude(exits[0].transform.position) >
                                     Vector3.Magnitude(exits[1].transform.position);
                    exits[0].IsFinal = byDistance;
                    exits[1].IsFinal = !byDistance;
                }
                else if (LinkType == LinkTypeEnum.In)
                {
                    var exits = instance.GetComponentInChildren<AbstractShape>().GetExits();
                    var byDistance = Vector3.Magnitude(exits[0].transform.position) >
                                     Vector3.Magnitude(exits[1].transform.position);
                    exits[0].IsStarter = byDistance;
                    exits[1].IsStarter = !byDistance;
                }
            }
        }
    }
    
    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        base.OnDrawGizmos();
    }
}
