// Stand-in for the game's own assembly: the classes and fields that the plug-in and RRRCore use, and
// GameScene, which loads a scene with the game's prefabs that the plug-in clones or looks up.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public string m_name = "";
    public float m_health = 10f;
    public float m_acceleration = 1f, m_speed = 10f, m_walkSpeed = 5f, m_runSpeed = 10f;
    public EffectList m_deathEffects = new EffectList();
}

public class Humanoid : Character
{
    public GameObject[] m_defaultItems = new GameObject[0];
    public GameObject[] m_randomWeapon = new GameObject[0];
    public ItemSet[] m_randomSets = new ItemSet[0];

    public class ItemSet
    {
        public GameObject[] m_items = new GameObject[0];
    }
}

public class MonsterAI : MonoBehaviour
{
    public Character m_targetCreature;
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    public class EffectData
    {
        public GameObject m_prefab;
    }
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_fire, m_poison;
    }
}

/// <summary>
/// Derives straight from Object here, so it can be made with new; the game's StatusEffect is a
/// ScriptableObject.
/// </summary>
public class StatusEffect : Object
{
}

public class Attack
{
    public string m_attackAnimation = "";
    public float m_attackHeight = 1f, m_attackRange = 1.5f, m_attackAngle = 90f, m_attackRayWidth;
    public GameObject m_attackProjectile;
    public float m_projectileVel = 10f, m_projectileAccuracy = 10f, m_projectileAccuracyMin = 20f, m_burstInterval;
    public int m_projectileBursts = 1;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public enum AiTarget
        {
            Enemy,
            FriendHurt,
            Friends
        }

        public class SharedData
        {
            public HitData.DamageTypes m_damages;
            public bool m_dodgeable, m_blockable;
            public Attack m_attack = new Attack();
            public float m_aiAttackInterval = 2f, m_aiAttackRange = 2f, m_aiAttackRangeMin;
            public bool m_aiPrioritized;
            public AiTarget m_aiTargetType;
            public EffectList m_startEffect = new EffectList();
            public StatusEffect m_attackStatusEffect;
        }
    }
}

public class Aoe : MonoBehaviour
{
    public bool m_dodgeable, m_hitEnemy = true, m_hitOwner, m_hitSame, m_hitFriendly = true;
    public string m_statusEffect = "";
    public float m_ttl = 4f, m_hitInterval = -1f;
}

public class ZNetView : MonoBehaviour
{
    /// <summary>
    /// True here while the component is not destroyed; the game's version is true only while the
    /// view holds its networked object data.
    /// </summary>
    public bool IsValid() => this;

    // The one local peer owns every object.
    public bool IsOwner() => true;
}

public class ZSFX : MonoBehaviour
{
    public float m_minDelay, m_maxDelay;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    public GameObject GetPrefab(string name) => m_prefabs.Find(p => p.name == name);

    /// <summary>
    /// Only the engine object is destroyed here; the game's version also detaches the object's
    /// networked data and, when this peer owns it, destroys that data.
    /// </summary>
    public void Destroy(GameObject go) => Object.Destroy(go);
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    public GameObject GetItemPrefab(string name) => m_items.Find(p => p.name == name);
}

public static class GameScene
{
    public static string Name = "";

    // Loads a scene: "start" (the menu, no prefabs) or "main" (the world, with the game's prefabs).
    public static void Load(string name)
    {
        Name = name;
        ZNetScene.instance = new GameObject("_NetScene").AddComponent<ZNetScene>();
        ObjectDB.instance = new GameObject("_GameMain").AddComponent<ObjectDB>();
        if (name != "main")
        {
            return;
        }

        string hand = "Visual/Armature.001/root/spine1/spine2/spine3/{0}_shoulder/{0}_arm1/{0}_arm2/{0}_hand/{0}_middle1";
        GameObject shamanRagdoll = Prefab("Greydwarf_Shaman_ragdoll");
        GameObject trollRagdoll = Prefab("Troll_ragdoll");
        foreach (GameObject body in new[] { shamanRagdoll, Prefab("Greydwarf_Shaman") })
        {
            Child(body, string.Format(hand, "l"));
            Child(body, string.Format(hand, "r"));
            Mesh(body, "Visual/Cube", "greydwarf_shaman");
            Mesh(body, "Visual/Cube.001", "greydwarf_shaman_hair");
        }
        foreach (GameObject body in new[] { trollRagdoll, Prefab("Troll") })
        {
            Mesh(body, "Visual/Body", "troll");
            Mesh(body, "Visual/Hair", "troll_hair");
        }
        Child(Prefab("gd_king"), "Visual/branches").AddComponent<ParticleSystem>();

        ItemDrop.ItemData.SharedData shoot = Item("gd_king_shoot");
        shoot.m_damages.m_pierce = 50f;
        shoot.m_attack.m_projectileVel = 30f;
        shoot.m_aiAttackRange = 30f;
        Item("Greydwarf_shaman_attack").m_startEffect.m_effectPrefabs = new[] { Effect(Prefab("sfx_greydwarf_shaman_attack")) };
        Item("Greydwarf_shaman_attack").m_damages.m_poison = 10f;

        GameObject healAoe = Prefab("shaman_heal_aoe");
        healAoe.AddComponent<Aoe>().m_statusEffect = "Healing";
        healAoe.GetComponent<Aoe>().m_hitEnemy = false;
        var flames = Child(healAoe, "flames_world").AddComponent<ParticleSystem>();
        flames.m_colorOverLifetime = new ParticleSystem.MinMaxGradient(new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.2f, 1f, 0.3f), 0f), new GradientColorKey(new Color(0.1f, 0.6f, 0.1f), 1f) } });
        Child(healAoe, "Point light").AddComponent<Light>().color = new Color(0.3f, 1f, 0.4f);
        ItemDrop.ItemData.SharedData heal = Item("Greydwarf_shaman_heal");
        heal.m_aiTargetType = ItemDrop.ItemData.AiTarget.FriendHurt;
        heal.m_attack.m_attackProjectile = healAoe;
        heal.m_attackStatusEffect = new StatusEffect { name = "Shaman heal" };
        heal.m_aiAttackInterval = 10f;
        heal.m_aiAttackRange = 10f;

        Item("Ghost_attack").m_damages.m_slash = 20f;
        ItemDrop.ItemData.SharedData toss = Item("troll_throw");
        toss.m_damages.m_blunt = 70f;
        toss.m_attack.m_projectileVel = 25f;
        toss.m_aiAttackRange = 30f;
        ItemDrop.ItemData.SharedData slam = Item("troll_groundslam");
        slam.m_damages.m_blunt = 50f;
        slam.m_attack.m_attackRange = 4f;
        Item("troll_punch").m_damages.m_blunt = 60f;

        Humanoid shaman = Mob("Greydwarf_Shaman", "$enemy_greydwarfshaman", 60f, 1.6f, 2f, 5f);
        shaman.m_defaultItems = new[] { ObjectDB.instance.GetItemPrefab("Greydwarf_shaman_attack"), ObjectDB.instance.GetItemPrefab("Greydwarf_shaman_heal") };
        shaman.m_deathEffects.m_effectPrefabs = new[] { Effect(Prefab("vfx_greydwarf_shaman_death")), Effect(Prefab("sfx_greydwarf_shaman_death")), Effect(shamanRagdoll) };

        Humanoid ghost = Mob("Ghost", "$enemy_ghost", 60f, 2f, 3f, 6f);
        ghost.m_randomWeapon = new[] { ObjectDB.instance.GetItemPrefab("Ghost_attack") };
        Child(ghost.gameObject, "evil_smoke").AddComponent<ParticleSystem>().m_startColor = new ParticleSystem.MinMaxGradient(new Color(0.6f, 0.7f, 0.8f, 0.5f));
        Child(ghost.gameObject, "Point light").AddComponent<Light>().color = new Color(0.5f, 0.8f, 1f);

        Humanoid troll = Mob("Troll", "$enemy_troll", 600f, 2f, 3f, 7f);
        troll.m_deathEffects.m_effectPrefabs = new[] { Effect(Prefab("vfx_troll_death")), Effect(trollRagdoll) };
        troll.m_randomSets = new[]
        {
            new Humanoid.ItemSet { m_items = new[] { ObjectDB.instance.GetItemPrefab("troll_punch"), ObjectDB.instance.GetItemPrefab("troll_groundslam") } },
            new Humanoid.ItemSet { m_items = new[] { ObjectDB.instance.GetItemPrefab("troll_throw"), ObjectDB.instance.GetItemPrefab("troll_groundslam") } }
        };
    }

    private static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        ZNetScene.instance.m_prefabs.Add(prefab);
        return prefab;
    }

    private static GameObject Child(GameObject root, string path)
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = t.Find(part) ?? new GameObject(part).transform;
            next.SetParent(t);
            t = next;
        }
        return t.gameObject;
    }

    private static void Mesh(GameObject root, string path, string material)
    {
        Child(root, path).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = material };
    }

    private static ItemDrop.ItemData.SharedData Item(string name)
    {
        GameObject item = ObjectDB.instance.GetItemPrefab(name);
        if (item == null)
        {
            item = Prefab(name);
            item.AddComponent<ItemDrop>();
            ObjectDB.instance.m_items.Add(item);
        }
        return item.GetComponent<ItemDrop>().m_itemData.m_shared;
    }

    private static EffectList.EffectData Effect(GameObject prefab) => new EffectList.EffectData { m_prefab = prefab };

    private static Humanoid Mob(string prefab, string name, float health, float speed, float walkSpeed, float runSpeed)
    {
        Humanoid mob = (ZNetScene.instance.GetPrefab(prefab) ?? Prefab(prefab)).AddComponent<Humanoid>();
        mob.gameObject.AddComponent<ZNetView>();
        mob.gameObject.AddComponent<MonsterAI>();
        mob.m_name = name;
        mob.m_health = health;
        mob.m_speed = speed;
        mob.m_walkSpeed = walkSpeed;
        mob.m_runSpeed = runSpeed;
        return mob;
    }
}
