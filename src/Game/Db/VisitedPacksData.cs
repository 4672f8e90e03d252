/*
 * Records which pack ids the player has opened, as a JSON string set in Internal/visited_packs.
 * The first query or visit reads the file once into a static cache. VisitPack rewrites the whole
 * file only when the id is new. ClearVisitedPacks deletes the file and drops the cache, so the
 * next call starts from an empty set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnifiedIO;

public static class VisitedPacksData
{
    private const string filePath = "Internal/visited_packs";

    /// <summary>
    /// Lazily loaded cache; null means it has not been read yet.
    /// </summary>
    private static HashSet<string> VisitedPacks;

    public static void VisitPack(string packId)
    {
        var visited = loadVisitedPacksData();
        if (visited.Add(packId))
        {
            saveVisitedPacksData(visited);
        }
    }

    public static bool HasVisitedPack(string packId)
    {
        var visited = loadVisitedPacksData();
        return visited.Contains(packId);
    }

    public static void ClearVisitedPacks()
    {
        if(File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        VisitedPacks = null;
    }

    private static HashSet<string> loadVisitedPacksData()
    {
        if (VisitedPacks == null)
        {
            if (File.Exists(filePath))
            {
                VisitedPacks = JsonConvert.DeserializeObject<HashSet<string>>(File.ReadText(filePath));
            }
            else
            {
                VisitedPacks = new HashSet<string>();
            }
        }
        return VisitedPacks;
    }

    private static void saveVisitedPacksData(HashSet<string> visitedPacksData)
    {
        string json = JsonConvert.SerializeObject(visitedPacksData);
        if (Directory.Exists("Internal") == false)
        {
            Directory.Create("Internal");
        }
        File.WriteText(filePath, json);
    }
}
