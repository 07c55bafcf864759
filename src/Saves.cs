/*
 * Serializable save payload holding the per-chapter level states that SaveManager writes and
 * reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Saves : SaveGame
{
    public List<LevelsData> ChaptersData;
}  
