using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapters of the menu map: how many levels each has and where the camera goes after its
/// last one.
/// </summary>
public class ChaptersScriptableObject : ScriptableObject
{
    [System.Serializable]
    public class ChapterData
    {
        public int levelsCount;
        public Vector3 finalLevelCameraPos;
    }

    public List<ChapterData> Chapters;
}
