// The host's part: what BepInEx and the game do for the plug-in, in order.
using System;
using System.IO;
using System.Linq;
using RRRCore;
using UnityEngine;

// The first argument, if any, names the config folder; otherwise it is config under the working
// directory.
BepInEx.Paths.ConfigPath = Path.GetFullPath(args.Length > 0 ? args[0] : "config");
GameScene.Load("main");
// Snapshot of the game's prefabs and items, taken before the plug-in loads, so the loop lists only
// what the plug-in and its events add.
var gamePrefabs = ZNetScene.instance.m_prefabs.Concat(ObjectDB.instance.m_items).ToList();
new GameObject("BepInEx_Manager").AddComponent<RRRMonsters.Plugin>();
RRREarlyLoadPrefabs.Load();
RRRLateLoadPrefabs.Load();
RRRCustomMobs.Load();
foreach (GameObject prefab in ZNetScene.instance.m_prefabs.Concat(ObjectDB.instance.m_items).Distinct().Except(gamePrefabs))
{
    Character character = prefab.GetComponent<Character>();
    Console.WriteLine(character == null ? prefab.name : $"{prefab.name}: {character.m_name}, health {character.m_health}");
}
