using System.IO;
using UnityEngine;

/// <summary>
/// Keeps SaveGame objects as JSON files under Application.persistentDataPath; the first line of a
/// file names the saved type.
/// </summary>
public static class SaveGameSystem
{
    public static void SaveGame(SaveGame saveGame, string name)
    {
        File.WriteAllText(GetSavePath(name), saveGame.GetType().FullName + "\n" + JsonUtility.ToJson(saveGame));
    }

    /// <summary>
    /// Returns null when there is no save of that name.
    /// </summary>
    public static SaveGame LoadGame(string name)
    {
        string path = GetSavePath(name);
        if (!File.Exists(path))
            return null;

        string[] typeAndData = File.ReadAllText(path).Split(new[] { '\n' }, 2);
        return JsonUtility.FromJson(typeAndData[1], System.Type.GetType(typeAndData[0])) as SaveGame;
    }

    public static bool DeleteSaveGame(string name)
    {
        string path = GetSavePath(name);
        if (!File.Exists(path))
            return false;

        File.Delete(path);
        return true;
    }

    private static string GetSavePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".sav");
    }
}
