/*
 * Builds the mod's settings: one on/off switch per monster name, each defaulting to on and
 * described by RRRMonsterNameData, plus a comma-separated list of prefab names whose templates get
 * exported. Awake must run before IsMonsterEnabled, because the lookup table is only created
 * there.
 */
using BepInEx.Configuration;
using RRRCore;
using RRRCore.config;
using System.Collections.Generic;

namespace RRRMonsters
{
    public static class Configs
    {

        private const string SECTION_MONSTERSENABLED = "MonstersEnabled";

        private static Dictionary<RRRMonsterName, RRRConfig<bool>> Config_MonstersEnabled;
        public static ConfigEntry<string> Config_ExportExistingPrefabs;

        public static bool IsMonsterEnabled(RRRMonsterName monsterName)
        {
            // A plain indexer lookup, so a name that was not added in Awake throws
            // KeyNotFoundException instead of returning false.
            return Config_MonstersEnabled[monsterName].GetValue();
        }

        internal static void Awake(ConfigFile config)
        {
            Config_MonstersEnabled = new Dictionary<RRRMonsterName, RRRConfig<bool>>();
            foreach (RRRMonsterName monster in RRRCore.Util.AllOf<RRRMonsterName>())
            {
                Config_MonstersEnabled.Add(monster, RRRConfig.Bind(config, SECTION_MONSTERSENABLED, monster.ToString(), defaultValue: true, description: RRRMonsterNameData.GetDesc(monster)));
            }
            Config_ExportExistingPrefabs = config.Bind<string>("PrefabTemplateExports", "PrefabNames", "", "Comma-separated list of monster prefab names to export templates to your config folder. Should be able to export prefabs from other mods, but will not export other custom prefabs made with this mod.");

        }

    }
}
