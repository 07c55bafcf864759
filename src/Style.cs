using UnityEngine;
using VoxelBusters.DesignPatterns;

/// <summary>
/// Holds the shared look of the game: the style asset and a transparent colour.
/// </summary>
public class Style : SingletonPattern<Style>
{
    public StyleScriptableObject style;
    public Color transparent = new Color(0f, 0f, 0f, 0f);
}
