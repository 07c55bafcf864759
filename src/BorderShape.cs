/*
 * A shape type for border cells, adding nothing to AbstractShape.
 */
using UnityEngine;

public class BorderShape : AbstractShape
{
}
