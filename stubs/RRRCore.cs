// Stand-in for RRRCore, the maker's shared library: a small working replacement written from the
// plug-in's calls (prefab registration and cloning, config wrappers, enemy balance, custom mobs), with
// a load point per event for the host to call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RRRCore
{
    public static class Util
    {
        internal static readonly ManualLogSource Log = new ManualLogSource("RRRCore");

        // Loads the bundle that lies beside the assembly of the given type.
        public static AssetBundle LoadAssetBundle(Type type, string name) => AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(type.Assembly.Location), name));

        public static bool IsGameInMainScene() => GameScene.Name == "main";

        public static IEnumerable<T> AllOf<T>() => Enum.GetValues(typeof(T)).Cast<T>();

        public static bool IsNotNull(Object obj) => obj != null;

        internal static GameObject GetPrefab(string name) => ZNetScene.instance.GetPrefab(name) ?? ObjectDB.instance.GetItemPrefab(name);

        // Registers the prefab with ZNetScene and/or ObjectDB, once in each.
        internal static void Register(GameObject prefab, bool zNetScene, bool objectDB)
        {
            if (zNetScene && ZNetScene.instance.GetPrefab(prefab.name) == null)
            {
                ZNetScene.instance.m_prefabs.Add(prefab);
            }
            if (objectDB && ObjectDB.instance.GetItemPrefab(prefab.name) == null)
            {
                ObjectDB.instance.m_items.Add(prefab);
            }
        }
    }

    public static class RRREarlyLoadPrefabs
    {
        public static event Action EarlyLoadPrefabs;

        public static void Add(GameObject prefab, bool zNetScene, bool objectDB) => Util.Register(prefab, zNetScene, objectDB);

        // The host calls this when ObjectDB starts.
        public static void Load() => EarlyLoadPrefabs?.Invoke();
    }

    public static class RRRLateLoadPrefabs
    {
        public static event Action LateLoadPrefabs;

        public static void Add(GameObject prefab, bool zNetScene, bool objectDB) => Util.Register(prefab, zNetScene, objectDB);

        public static GameObject Clone(string name, string newName, bool zNetScene = true, bool objectDB = false) => Clone(Util.GetPrefab(name), newName, zNetScene, objectDB);

        public static GameObject Clone(GameObject prefab, string newName, bool zNetScene = true, bool objectDB = false)
        {
            GameObject clone = Object.Instantiate(prefab);
            clone.name = newName;
            Add(clone, zNetScene, objectDB);
            return clone;
        }

        // The host calls this once the scene's prefab lists are built.
        public static void Load() => LateLoadPrefabs?.Invoke();
    }

    public static class RRRReplaceRefHandler
    {
        // Swaps the prefab's references to game prefabs, which the bundle holds as placeholders of
        // the same name, for the game's own.
        public static GameObject ProcessReplaceRefs(GameObject prefab)
        {
            foreach (Component c in prefab.GetComponentsInChildren<Component>())
            {
                foreach (FieldInfo f in c.GetType().GetFields())
                {
                    if (f.FieldType == typeof(GameObject))
                    {
                        f.SetValue(c, Swap((GameObject)f.GetValue(c)));
                    }
                    else if (f.GetValue(c) is GameObject[] list)
                    {
                        for (int i = 0; i < list.Length; i++)
                        {
                            list[i] = Swap(list[i]);
                        }
                    }
                }
            }
            return prefab;
        }

        private static GameObject Swap(GameObject go) => go != null && ZNetScene.instance.GetPrefab(go.name) is GameObject game ? game : go;
    }

    public static class RRRCustomMobs
    {
        public static event Action LoadLocalJson;
        private static readonly HashSet<string> built = new HashSet<string>();

        // The one flat shape of a custom mob: the prefab it starts from, its own name, its Character values.
        private class MobTemplate
        {
            public string m_basePrefab, m_prefabName, m_name;
            public float m_health, m_acceleration, m_speed, m_walkSpeed, m_runSpeed;
        }

        public static void Add(string json)
        {
            MobTemplate mob;
            try
            {
                mob = JsonConvert.DeserializeObject<MobTemplate>(json);
            }
            catch (JsonException e)
            {
                Util.Log.LogError($"Custom mob is not valid JSON: {e.Message}");
                return;
            }
            GameObject basis = mob?.m_basePrefab == null ? null : Util.GetPrefab(mob.m_basePrefab);
            if (basis?.GetComponent<Character>() == null || string.IsNullOrEmpty(mob.m_prefabName))
            {
                Util.Log.LogError($"Custom mob {mob?.m_prefabName} has no prefab with a Character to start from: {mob?.m_basePrefab}");
                return;
            }
            // Values that the file leaves out keep the prefab's own.
            MobTemplate values = Template(basis.GetComponent<Character>());
            JsonConvert.PopulateObject(json, values);
            Character c = RRRLateLoadPrefabs.Clone(basis, mob.m_prefabName).GetComponent<Character>();
            c.m_name = values.m_name;
            c.m_health = values.m_health;
            c.m_acceleration = values.m_acceleration;
            c.m_speed = values.m_speed;
            c.m_walkSpeed = values.m_walkSpeed;
            c.m_runSpeed = values.m_runSpeed;
            built.Add(mob.m_prefabName);
        }

        // Gives the template of a prefab that the game holds, or null, also for custom mobs built here.
        public static string ExportTemplate(string prefabName)
        {
            Character c = built.Contains(prefabName) ? null : Util.GetPrefab(prefabName)?.GetComponent<Character>();
            return c == null ? null : JsonConvert.SerializeObject(Template(c), Formatting.Indented);
        }

        private static MobTemplate Template(Character c) => new MobTemplate
        {
            m_basePrefab = c.name,
            m_prefabName = c.name + "_Custom",
            m_name = c.m_name,
            m_health = c.m_health,
            m_acceleration = c.m_acceleration,
            m_speed = c.m_speed,
            m_walkSpeed = c.m_walkSpeed,
            m_runSpeed = c.m_runSpeed
        };

        // The host calls this after the late load.
        public static void Load() => LoadLocalJson?.Invoke();
    }
}

namespace RRRCore.Balance
{
    // Base enemy values by tier, 1 to 6.
    public static class Enemy
    {
        private static readonly float[] Health = { 0f, 50f, 150f, 400f, 800f, 1500f, 2500f };
        private static readonly float[] Damage = { 0f, 10f, 25f, 45f, 70f, 100f, 130f };

        public static float BasicHealth(int tier) => Health[tier];

        public static float BasicDamage(int tier) => Damage[tier];
    }
}

namespace RRRCore.config
{
    public class RRRConfig<T>
    {
        private readonly ConfigEntry<T> entry;

        public RRRConfig(ConfigEntry<T> entry)
        {
            this.entry = entry;
        }

        public T GetValue() => entry.Value;
    }

    public static class RRRConfig
    {
        public static RRRConfig<T> Bind<T>(ConfigFile config, string section, string key, T defaultValue, string description) => new RRRConfig<T>(config.Bind(section, key, defaultValue, description));
    }
}
