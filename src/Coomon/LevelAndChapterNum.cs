/*
 * Pairs a level number with its chapter number as one serializable value.
 */
using System;

namespace Coomon
{
    [Serializable]
    public struct LevelAndChapterNum
    {
        public int LevelNum;
        public int ChapterNum;
    }
}
