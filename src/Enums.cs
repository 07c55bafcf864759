/// <summary>
/// A level's saved state; a non-negative value means passed, and its number is the stars shown.
/// </summary>
public enum LevelStateEnum
{
    Locked = -2,
    Open = -1,
    Passed = 0,
    OneStar = 1,
    TwoStars = 2,
    ThreeStars = 3
}

public enum ShapeTypeEnum
{
    Empty,
    Straight,
    Corner,
    Tee,
    StraightFixed,
    CornerFixed,
    TeeFixed
}

public enum LinkTypeEnum
{
    Empty,
    In,
    Out
}

public enum GameModesEnum
{
    Simple,
    LimitedSteps,
    LimitedWater
}

public enum AudioClipEnum
{
    AqueductTap,
    AqFinishRotate,
    WaterFallIn,
    WaterFallOut,
    WaterMill,
    WaterStreamIn,
    GameMusic,
    MenuMusic,
    CloudsIn,
    WinGame,
    FirstStar,
    SecondStar,
    ThirdStar
}

public enum AudioFade
{
    FadeIn,
    FadeOut
}

/// <summary>
/// How the locked chapters were opened; None (0) is what an empty save reads as.
/// </summary>
public enum UnlockType
{
    None,
    Advertises,
    Purchase
}

/// <summary>
/// The order matches ReleaseManager's market links.
/// </summary>
public enum AppStore
{
    GooglePlay,
    iTunesAppStore,
    Amazon,
    MiMarket
}

public enum ChapterState
{
    Open,
    Locked
}

public enum WaterStateEnum
{
    WaterTurnOff,
    WaterTurnOn
}

/// <summary>
/// A connector's side in its shape; the value indexes WaterMeshAnim.moduleConnectors.
/// </summary>
public enum ModuleConnectorType
{
    North,
    East,
    South,
    West
}
