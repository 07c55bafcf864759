using System;

namespace Coomon
{
    /// <summary>
    /// A level's game mode and its budget of steps or water.
    /// </summary>
    [Serializable]
    public struct LevelFeatures
    {
        public GameModesEnum GameMode;
        public int StepsNum;
        public int WaterNum;
    }
}
