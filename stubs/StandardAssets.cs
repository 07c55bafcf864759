// Stand-in for two pieces of Unity's Standard Assets that the game names: the water base script
// (UnityStandardAssets.Water.WaterBase) and the editor's TextGizmo. Unity is not on this machine.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class WaterBase : MonoBehaviour
    {
    }
}

public static class TextGizmo
{
    public static void Draw(Vector3 position, string text)
    {
    }
}
