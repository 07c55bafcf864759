/*
 * Rebuilds a border cell's shape child whenever its type is set: old children are destroyed, the
 * prefab whose AbstractShape has the given ShapeType is instantiated at the cell, and for a source
 * or exit cell one of the shape's first two connectors is flagged as starter or final.
 */
using System.Linq;
using UnityEngine;

public class BorderCell : AbstractCell
{
    public GameObject[] CellPrefabs;

    private ShapeTypeEnum currentType;

    public override void UpdateShapeType()
    {
        SetType(ShapeType, LinkType);
    }

    public override void SetType(ShapeTypeEnum Type, LinkTypeEnum linkType)
    {
        ShapeType = Type;
        LinkType = linkType;
        currentType = Type;

        // destroy all childs, if there are some
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        if (Type != ShapeTypeEnum.Empty)
        {
            // prefab with specified type
            var toInstantiate = CellPrefabs.FirstOrDefault(c => c.GetComponent<AbstractShape>().ShapeType == Type);

            // create and init new instance
            GameObject instance = Instantiate(toInstantiate);
            instance.transform.position = gameObject.transform.position;
            instance.transform.SetParent(gameObject.transform);
            instance.transform.rotation = gameObject.transform.rotation;

            // setup link properties
            AbstractShape shape = instance.GetComponentInChildren<AbstractShape>();
            if (LinkType == LinkTypeEnum.Out)
            {
                var exits = shape.GetExits();
                // Distances here are from the world origin, not the board holder; the farther exit
                // gets the flag, and a tie flags exit 1.
                var byDistance = Vector3.Magnitude(exits[0].transform.position) >
                                 Vector3.Magnitude(exits[1].transform.position);
                exits[0].IsFinal = byDistance;
                exits[1].IsFinal = !byDistance;
            }
            else if (LinkType == LinkTypeEnum.In)
            {
                var exits = shape.GetExits();
                var byDistance = Vector3.Magnitude(exits[0].transform.position) >
                                 Vector3.Magnitude(exits[1].transform.position);
                exits[0].IsStarter = byDistance;
                exits[1].IsStarter = !byDistance;
            }
        }
    }

    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        base.OnDrawGizmos();
    }
}
