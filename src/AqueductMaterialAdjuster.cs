/*
 * Sets bottom bleed shader values per piece; a zero alpha or a zero vector leaves the material's
 * own value.
 */
using UnityEngine;

public class AqueductMaterialAdjuster : MonoBehaviour 
{
    [SerializeField]
    Color bottomBleedColor;
    [SerializeField]
    Vector3 bottomBleed;

    // Use this for initialization
    void Start () 
    {
        Material mat = GetComponent<MeshRenderer>().material;
        if (bottomBleedColor.a != 0)
            mat.SetColor("_ColorBottom", bottomBleedColor);
        if(bottomBleed != Vector3.zero)
            mat.SetVector("_BottomBleed", bottomBleed);
    }
}
