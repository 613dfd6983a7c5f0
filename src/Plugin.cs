/*
 * Entry point of the mod. On load it binds the settings, opens the asset bundle and subscribes
 * three handlers to RRRCore events. LoadLocalJson first writes any requested prefab templates to
 * the config folder. It then hands every other matching custom mob JSON file to RRRCustomMobs.
 * EarlyLoadPrefabs registers the Grig horn, and LateLoadPrefabs builds each enabled monster.
 */
using BepInEx;
using BepInEx.Logging;
using RRRMonsters.monster;
using RRRCore;
using System.IO;
using UnityEngine;

namespace RRRMonsters
{

    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("com.britera.rrrcore", "0.2.6")]
    public class Plugin : BaseUnityPlugin
    {
        #region Common Plugin setup

        private const string GUID = "com.britera.rrrmonsters";
        private const string NAME = "RRRMonsters";
        private const string VERSION = "0.2.2";
        internal static AssetBundle Assets;

        internal static ManualLogSource log;

        private void Awake()
        {
            log = Logger;
            // This must come before the handlers are registered, because LateLoadPrefabs reads the
            // per-monster switches, and the switch table is null until this call.
            Configs.Awake(Config); // Bind Config file entries
            Assets = RRRCore.Util.LoadAssetBundle(typeof(Plugin), "rrrmonstersassets"); // Load our cool assets from disk
            RRRCustomMobs.LoadLocalJson += LoadLocalJson; // Register our LoadLocalJson event
            RRREarlyLoadPrefabs.EarlyLoadPrefabs += EarlyLoadPrefabs; // Register our EarlyLoadPrefabs event
            RRRLateLoadPrefabs.LateLoadPrefabs += LateLoadPrefabs; // Register our LateLoadPrefabs event
        }

        #endregion

        #region Plugin-specific LoadLocalJson

        /* This function will be called by RRRCustomMobs to load the custom mob *.json files
         * found in all the sub-folders of BepInEx ConfigPath, skipping exported templates.
        */
        private void LoadLocalJson()
        {
            if (!RRRCore.Util.IsGameInMainScene())
            {
                return;
            }
            // Rereads the config file from disk, so names added to the export list take effect
            // without restarting the game.
            Config.Reload();
            // Entries are split on commas and trimmed, so "Troll, Ghost" exports Troll and Ghost.
            // Empty pieces, such as the one between ",,", are dropped by the split.
            foreach (var entry in Configs.Config_ExportExistingPrefabs.Value.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var name = entry.Trim();
                var template = RRRCustomMobs.ExportTemplate(name);
                // A null template means RRRCustomMobs had nothing to export for that name. It is
                // logged as a warning and the loop moves on to the next name.
                if (template == null)
                    log.LogWarning($"No template to export for prefab: {name}");
                else
                    File.WriteAllText(Path.Combine(BepInEx.Paths.ConfigPath, $"rrrmonsters.custom.Exported.{name}.json"), template);
            }
            // This runs after the exports, so freshly written templates also match this pattern in
            // the recursive search. The check below keeps them from being loaded as mobs.
            foreach (var file in Directory.GetFiles(BepInEx.Paths.ConfigPath, "rrrmonsters.custom.*.json", SearchOption.AllDirectories))
            {
                // The test is on the whole path, so any file whose path contains this text
                // anywhere, including in a folder name, is skipped as well.
                if (!file.Contains("rrrmonsters.custom.Exported")) // Skip Exported json templates
                {
                    log.LogInfo($"Loading: {file}");
                    RRRCustomMobs.Add(File.ReadAllText(file));
                }
            }

        }

        #endregion

        #region Monster-specific LoadLocalPrefabs Code

        private void EarlyLoadPrefabs()
        {
            // This does not look at the monster switches, so the Grig horn is registered even when
            // Grig is disabled.
            Grig.EarlyLoadGrig();
        }

        private void LateLoadPrefabs()
        {
            if (!RRRCore.Util.IsGameInMainScene())
            {
                return; 
            }

            // Hook new monsters
            if (Configs.IsMonsterEnabled(RRRMonsterName.RRR_GDThornweaver))
                GDThornweaver.LateLoadGdThornweaver(RRRCore.RRRLateLoadPrefabs.Clone(GDThornweaver.OriginalName, RRRMonsterName.RRR_GDThornweaver.ToString(), true, false));
            // As with the Thornweaver above, the base prefab named by OriginalName is cloned under
            // the enum member's name and passed to the builder only when the switch is on. Grig is
            // not cloned; it comes from bundled prefabs.
            if (Configs.IsMonsterEnabled(RRRMonsterName.RRR_GhostVengeful))
                GhostVengeful.LateLoadGhostVengeful(RRRCore.RRRLateLoadPrefabs.Clone(GhostVengeful.OriginalName, RRRMonsterName.RRR_GhostVengeful.ToString(), true, false));
            if (Configs.IsMonsterEnabled(RRRMonsterName.RRR_TrollTosser))
                TrollTosser.LateLoadTrollTosser(RRRCore.RRRLateLoadPrefabs.Clone(TrollTosser.OriginalName, RRRMonsterName.RRR_TrollTosser.ToString(), true, false));
            if (Configs.IsMonsterEnabled(RRRMonsterName.RRR_Grig))
                Grig.LateLoadGrig();
        }

        #endregion
    }

    public static class RRRMonsterNameData
    {
        /// <summary>
        /// Supplies the config description for each monster switch. A name without a case throws,
        /// so a new enum member needs a case here or Configs.Awake fails.
        /// </summary>
        public static string GetDesc(RRRMonsterName name)
        {
            switch (name)
            {
                case RRRMonsterName.RRR_GDThornweaver: return "Tier3 Greydwarf Shaman variant. Ranged Specialist.";
                case RRRMonsterName.RRR_GhostVengeful: return "Tier3 Ghost variant with increased speed and fire damage.";
                case RRRMonsterName.RRR_TrollTosser: return "Tier3 Troll variant. Ranged Specialist.";
                case RRRMonsterName.RRR_Grig: return "Tier4 fast melee hunter/chaser. High detection and can teleport to ambush prey.";
                default: throw new System.ArgumentOutOfRangeException(nameof(name), name, null);
            }
        }
    }
}
