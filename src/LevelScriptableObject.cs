/*
 * Saved level data: id, grid size and cells in grid units, as BoardManager writes and reads them.
 */
using System.Collections.Generic;
using Coomon;
using UnityEngine;

// just a scriptable object!
public class LevelScriptableObject : ScriptableObject
{
    public LevelAndChapterNum id;
    public int Cols;
    public int Rows;
    public List<ScriptableObjStruct> LevelGrid;
    public LevelFeatures LevelFeatures;
}
