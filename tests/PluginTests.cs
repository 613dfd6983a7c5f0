/*
 * Drives the monster plug-in end to end under xUnit. One shared Host builds a temporary config
 * folder with two mob JSON files, points BepInEx at it, loads the start scene and adds the Plugin
 * once. Each test calls Host.Load, which runs the early-load, late-load and custom-mob loaders in
 * that order, then inspects the prefabs registered in ZNetScene and ObjectDB. All tests share one
 * config file, so a test that changes a key with Host.Set puts it back and loads again. Host.Log
 * captures Console output so tests can assert on warnings and loading messages.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RRRCore;
using RRRCore.Balance;
using RRRMonsters.monster;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace RRRMonsters.Tests
{
    /// <summary>
    /// The host's part, as in example/: one plug-in a process, with a custom mob file and an exported
    /// template in a sub-folder of the config folder.
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// Each Host gets its own folder under the system temp path, named with a new GUID, so runs
        /// never share config or mob files; Dispose deletes it recursively.
        /// </summary>
        public readonly string ConfigPath = Path.Combine(Path.GetTempPath(), "rrrmonsters-" + Guid.NewGuid());
        public string ConfigFile => Path.Combine(ConfigPath, "com.britera.rrrmonsters.cfg");

        public Host()
        {
            // The mobs sub-folder is created first because File.WriteAllText does not create
            // missing directories.
            Directory.CreateDirectory(Path.Combine(ConfigPath, "mobs"));
            // A custom mob built on Troll with its own name, health and run speed; the CustomMobs
            // test expects 999 health and run speed 9, and takes every other value from Troll.
            File.WriteAllText(Path.Combine(ConfigPath, "mobs", "rrrmonsters.custom.BigTroll.json"), "{ \"m_basePrefab\": \"Troll\", \"m_prefabName\": \"Custom_BigTroll\", \"m_name\": \"Big Troll\", \"m_health\": 999, \"m_runSpeed\": 9 }");
            // This file follows the exported-template naming, so the custom-mob loader must skip
            // it; the CustomMobs test asserts Custom_Ghost is never registered.
            File.WriteAllText(Path.Combine(ConfigPath, "mobs", "rrrmonsters.custom.Exported.Ghost.json"), "{ \"m_basePrefab\": \"Ghost\", \"m_prefabName\": \"Custom_Ghost\" }");
            // This is set before the Plugin is added, so the plug-in reads and writes its config
            // in the temp folder.
            BepInEx.Paths.ConfigPath = ConfigPath;
            // The start scene is loaded before the plug-in exists; in that scene the tests expect
            // only RRR_GrigHorn to be registered.
            GameScene.Load("start");
            // AddComponent runs the plug-in's start-up here, and the Start test expects that
            // start-up to have written the switches and the export list into ConfigFile.
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        /// <summary>
        /// The recursive delete also removes the mobs folder and any exported templates.
        /// </summary>
        public void Dispose() => Directory.Delete(ConfigPath, true);

        /// <summary>
        /// The scene is loaded first and the three loaders then run in a fixed order; per the tests
        /// the early load acts in any scene, while the late and custom-mob loads act only in
        /// "main".
        /// </summary>
        public void Load(string scene = "main")
        {
            GameScene.Load(scene);
            RRREarlyLoadPrefabs.Load();
            RRRLateLoadPrefabs.Load();
            RRRCustomMobs.Load();
        }

        // The plug-in re-reads its config at the end of each main-scene load.
        public void Set(string key, string value) => File.WriteAllLines(ConfigFile, File.ReadAllLines(ConfigFile).Select(l => l.StartsWith(key + " =") ? $"{key} = {value}" : l));

        /// <summary>
        /// Console.Out is swapped for a StringWriter, and the finally block restores the old writer
        /// even when the action throws, so later output is not swallowed; everything written
        /// meanwhile is returned.
        /// </summary>
        public static string Log(Action action)
        {
            var writer = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return writer.ToString();
        }
    }

    /// <summary>
    /// With this collection definition xUnit makes one Host for every class in "host" and runs
    /// those tests one at a time, which the single Plugin and the shared config file need.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host>
    {
    }

    [Collection("host")]
    public class PluginTests
    {
        private readonly Host host;

        public PluginTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Returns null for a name that is not registered, which the tests use to check that a
        /// monster was left out.
        /// </summary>
        private static GameObject Prefab(string name) => ZNetScene.instance.GetPrefab(name);
        private static ItemDrop.ItemData.SharedData Shared(GameObject item) => item.GetComponent<ItemDrop>().m_itemData.m_shared;
        /// <summary>
        /// Transform path to a bone under the left arm; the right-side path is made by replacing
        /// every "l_" with "r_".
        /// </summary>
        private const string LeftHand = "Visual/Armature.001/root/spine1/spine2/spine3/l_shoulder/l_arm1/l_arm2/l_hand/l_middle1";

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Compares squared distance with 1e-6, so the two points must lie within 0.001 of each
            // other; this absorbs float rounding from movement.
            Assert.True(Vector3.Dot(expected - actual, expected - actual) < 1e-6f);
        }

        [Fact]
        public void Start_WritesTheSwitchesAndTheExportList()
        {
            string config = File.ReadAllText(host.ConfigFile);
            foreach (RRRMonsterName monster in Enum.GetValues(typeof(RRRMonsterName)))
            {
                // Each monster needs its description as a "## " line directly above "Name = true";
                // Environment.NewLine matches the line endings actually written.
                Assert.Contains($"## {RRRMonsterNameData.GetDesc(monster)}{Environment.NewLine}{monster} = true", config);
            }
            // The regex needs the export section after the MonstersEnabled section with no '['
            // between them, then a "## Comma-separated" description line and then the PrefabNames
            // key.
            Assert.Matches(@"\[MonstersEnabled\][^[]*\[PrefabTemplateExports\]\s+## Comma-separated.*\s+PrefabNames = ", config);
        }

        [Fact]
        public void Switches_LeaveADisabledMonsterOutOfTheNextLoad_ButTheEarlyLoadKeepsItsHorn()
        {
            // The config is re-read only at the end of a main load, so the first Load picks up the
            // switch and the second one is the load that leaves Grig out.
            host.Set("RRR_Grig", "false");
            host.Load();
            host.Load();
            // The switch is restored before the asserts, so a failing assert still leaves "true"
            // for later tests; the final Load registers Grig again.
            host.Set("RRR_Grig", "true");
            Assert.Null(Prefab("RRR_Grig"));
            // The other monsters stay registered, and so does the horn, which comes from the early
            // load.
            Assert.All(new[] { "RRR_GDThornweaver", "RRR_GhostVengeful", "RRR_TrollTosser", "RRR_GrigHorn" }, name => Assert.NotNull(Prefab(name)));
            Assert.NotNull(ObjectDB.instance.GetItemPrefab("RRR_GrigHorn"));
            host.Load();
        }

        [Fact]
        public void Thornweaver_IsClonedFromTheShaman_WhichKeepsItsValues()
        {
            host.Load();
            Humanoid thornweaver = Prefab("RRR_GDThornweaver").GetComponent<Humanoid>();
            Humanoid shaman = Prefab("Greydwarf_Shaman").GetComponent<Humanoid>();
            // Example: health is BasicHealth(3) × 1.25 and run speed is 1.25 × the shaman's.
            Assert.Equal(("Greydwarf Thornweaver", Enemy.BasicHealth(3) * 1.25f, shaman.m_runSpeed * 1.25f), (thornweaver.m_name, thornweaver.m_health, thornweaver.m_runSpeed));

            ItemDrop.ItemData.SharedData shoot = Shared(thornweaver.m_defaultItems[0]);
            // The shoot item deals 75% of BasicDamage(3) as pierce and 25% as poison, fires two
            // bursts and has a minimum AI range of 1.
            Assert.Equal(("RRR_GDThornweaver_shoot", Enemy.BasicDamage(3) * 0.75f, Enemy.BasicDamage(3) * 0.25f, 2, 1f), (thornweaver.m_defaultItems[0].name, shoot.m_damages.m_pierce, shoot.m_damages.m_poison, shoot.m_attack.m_projectileBursts, shoot.m_aiAttackRangeMin));
            // Assert.Same checks that the start effect is the same object the shaman's attack
            // uses, not a copy.
            Assert.Same(Shared(ObjectDB.instance.GetItemPrefab("Greydwarf_shaman_attack")).m_startEffect, shoot.m_startEffect);

            ItemDrop.ItemData.SharedData nova = Shared(thornweaver.m_defaultItems[1]);
            GameObject projectile = nova.m_attack.m_attackProjectile;
            // The nova targets enemies, deals 120% of BasicDamage(3) as poison and applies no
            // status effect.
            Assert.Equal((ItemDrop.ItemData.AiTarget.Enemy, Enemy.BasicDamage(3) * 1.2f, (StatusEffect)null), (nova.m_aiTargetType, nova.m_damages.m_poison, nova.m_attackStatusEffect));
            Assert.Same(Prefab("RRR_GDThornweaver_nova_proj"), projectile);
            Aoe aoe = projectile.GetComponent<Aoe>();
            // The area hits enemies but not friends, carries no status effect, lasts 3 s and hits
            // once a second.
            Assert.Equal((true, false, (string)null, 3f, 1f), (aoe.m_hitEnemy, aoe.m_hitFriendly, aoe.m_statusEffect, aoe.m_ttl, aoe.m_hitInterval));
            Assert.Equal(new Color(0.4f, 0f, 0.7f), projectile.GetComponentsInChildren<ParticleSystem>()[0].colorOverLifetime.color.gradient.colorKeys[1].color);
            Assert.Equal(new Color(0.6f, 0f, 0.8f), projectile.GetComponentsInChildren<Light>()[0].color);

            // Entry 2 of the death effects is the ragdoll, and it must be the clone's own
            // registered ragdoll.
            GameObject ragdoll = thornweaver.m_deathEffects.m_effectPrefabs[2].m_prefab;
            Assert.Same(Prefab("RRR_GDThornweaver_ragdoll"), ragdoll);
            // The living body and the ragdoll must match in scale, texture, hand particles and
            // glow, so the look does not change at death.
            foreach (GameObject body in new[] { thornweaver.gameObject, ragdoll })
            {
                Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), body.transform.localScale);
                Assert.All(body.GetComponentsInChildren<SkinnedMeshRenderer>(), mesh => Assert.Equal("rrr_gdthornweaver_diffuse", mesh.sharedMaterial.mainTexture.name));
                // Exactly one particle system sits under the left hand, capped at 80 particles,
                // and exactly one sits under the right hand.
                Assert.Equal(80, body.transform.Find(LeftHand).GetComponentsInChildren<ParticleSystem>().Single().main.maxParticles);
                Assert.Single(body.transform.Find(LeftHand.Replace("l_", "r_")).GetComponentsInChildren<ParticleSystem>());
                // Single() needs exactly one Light in the spine3 subtree.
                Light glow = body.transform.Find("Visual/Armature.001/root/spine1/spine2/spine3").GetComponentsInChildren<Light>().Single();
                Assert.Equal((new Color(0.6f, 0f, 0.8f), 2f), (glow.color, glow.intensity));
            }

            // The game's own shaman and its heal keep their values.
            Assert.Equal(("$enemy_greydwarfshaman", 60f, Vector3.one, "Greydwarf_Shaman_ragdoll"), (shaman.m_name, shaman.m_health, shaman.transform.localScale, shaman.m_deathEffects.m_effectPrefabs[2].m_prefab.name));
            // The shaman has no texture and no particle systems, which shows the clone's changes
            // did not reach the original.
            Assert.Null(shaman.GetComponentsInChildren<SkinnedMeshRenderer>()[0].sharedMaterial.mainTexture);
            Assert.Empty(shaman.GetComponentsInChildren<ParticleSystem>());
            ItemDrop.ItemData.SharedData heal = Shared(ObjectDB.instance.GetItemPrefab("Greydwarf_shaman_heal"));
            // The heal still targets hurt friends and keeps its own status effects.
            Assert.Equal((ItemDrop.ItemData.AiTarget.FriendHurt, "Shaman heal", "Healing"), (heal.m_aiTargetType, heal.m_attackStatusEffect.name, heal.m_attack.m_attackProjectile.GetComponent<Aoe>().m_statusEffect));
            Assert.Equal(new Color(0.1f, 0.6f, 0.1f), heal.m_attack.m_attackProjectile.GetComponentsInChildren<ParticleSystem>()[0].colorOverLifetime.color.gradient.colorKeys[1].color);
        }

        [Fact]
        public void VengefulGhost_IsClonedFromTheGhost_WhichKeepsItsValues()
        {
            host.Load();
            Humanoid vengeful = Prefab("RRR_GhostVengeful").GetComponent<Humanoid>();
            Humanoid ghost = Prefab("Ghost").GetComponent<Humanoid>();
            // Health is BasicHealth(3) without scaling and speed is 1.5 × the ghost's.
            Assert.Equal(("Vengeful Ghost", Enemy.BasicHealth(3), ghost.m_speed * 1.5f), (vengeful.m_name, vengeful.m_health, vengeful.m_speed));
            ItemDrop.ItemData.SharedData attack = Shared(vengeful.m_randomWeapon.Single());
            // Single() needs exactly one random weapon, which deals 75% of BasicDamage(3) as slash
            // and 40% as fire.
            Assert.Equal(("RRR_GhostVengeful_attack", Enemy.BasicDamage(3) * 0.75f, Enemy.BasicDamage(3) * 0.4f), (vengeful.m_randomWeapon[0].name, attack.m_damages.m_slash, attack.m_damages.m_fire));
            Assert.Equal(new Color(0.5f, 0f, 0f, 1f), vengeful.GetComponentsInChildren<ParticleSystem>()[0].main.startColor.color);
            Assert.Equal((Color.red, 2f), (vengeful.GetComponentsInChildren<Light>()[0].color, vengeful.GetComponentsInChildren<Light>()[0].intensity));

            // The game's ghost keeps 60 health, 20 slash and 0 fire.
            Assert.Equal((60f, 20f, 0f), (ghost.m_health, Shared(ghost.m_randomWeapon[0]).m_damages.m_slash, Shared(ghost.m_randomWeapon[0]).m_damages.m_fire));
            Assert.Equal(new Color(0.6f, 0.7f, 0.8f, 0.5f), ghost.GetComponentsInChildren<ParticleSystem>()[0].main.startColor.color);
            Assert.Equal((new Color(0.5f, 0.8f, 1f), 1f), (ghost.GetComponentsInChildren<Light>()[0].color, ghost.GetComponentsInChildren<Light>()[0].intensity));
        }

        [Fact]
        public void TrollTosser_IsClonedFromTheTroll_WhichKeepsItsValues()
        {
            host.Load();
            Humanoid tosser = Prefab("RRR_TrollTosser").GetComponent<Humanoid>();
            Humanoid troll = Prefab("Troll").GetComponent<Humanoid>();
            // Health is a fixed 660 against the troll's 600, and walk speed is 1.25 × the troll's.
            Assert.Equal(("Troll Tosser", 660f, troll.m_walkSpeed * 1.25f), (tosser.m_name, tosser.m_health, tosser.m_walkSpeed));
            // The troll's random sets are emptied and replaced by two default items, throw first
            // and slam second.
            Assert.Empty(tosser.m_randomSets);
            Assert.Equal(new[] { "RRR_TrollTosser_throw", "RRR_TrollTosser_slam" }, tosser.m_defaultItems.Select(i => i.name));
            ItemDrop.ItemData.SharedData toss = Shared(tosser.m_defaultItems[0]), slam = Shared(tosser.m_defaultItems[1]);
            Assert.Equal((70f, 2, 12f, 8f, true), (toss.m_attack.m_projectileVel, toss.m_attack.m_projectileBursts, toss.m_attack.m_projectileAccuracyMin, toss.m_aiAttackRangeMin, toss.m_aiPrioritized));
            // Slam blunt is the troll's 50 × 1.2 = 60, and its range of 6 replaces the troll's 4.
            Assert.Equal((50f * 1.2f, 6f, 6f), (slam.m_damages.m_blunt, slam.m_attack.m_attackRange, slam.m_aiAttackRange));
            // For trolls the ragdoll is at death-effect entry 1, not at entry 2 as for the shaman.
            GameObject ragdoll = tosser.m_deathEffects.m_effectPrefabs[1].m_prefab;
            Assert.Same(Prefab("RRR_TrollTosser_ragdoll"), ragdoll);
            foreach (GameObject body in new[] { tosser.gameObject, ragdoll })
            {
                // The scale is not uniform: 1.2 wide and deep but 1.1 tall.
                Assert.Equal(new Vector3(1.2f, 1.1f, 1.2f), body.transform.localScale);
                Assert.All(body.GetComponentsInChildren<SkinnedMeshRenderer>(), mesh => Assert.Equal("rrr_trolltosser_diffuse", mesh.sharedMaterial.mainTexture.name));
            }

            Assert.Equal((600f, 2, "Troll_ragdoll", Vector3.one), (troll.m_health, troll.m_randomSets.Length, troll.m_deathEffects.m_effectPrefabs[1].m_prefab.name, troll.transform.localScale));
            Assert.All(troll.GetComponentsInChildren<SkinnedMeshRenderer>(), mesh => Assert.Null(mesh.sharedMaterial.mainTexture));
            // The troll's own ground slam and throw keep their values.
            Assert.Equal((50f, 4f, 25f), (Shared(ObjectDB.instance.GetItemPrefab("troll_groundslam")).m_damages.m_blunt, Shared(ObjectDB.instance.GetItemPrefab("troll_groundslam")).m_attack.m_attackRange, Shared(ObjectDB.instance.GetItemPrefab("troll_throw")).m_attack.m_projectileVel));
        }

        [Fact]
        public void Grig_RegistersItsBundlePrefabs_AndTheMarkerCarriesOneShadowstep()
        {
            // The two loads in a row check that loading again leaves each bundle prefab registered
            // as before.
            host.Load();
            host.Load();
            // Scene objects must be in ZNetScene only, not in ObjectDB.
            Assert.All(new[] { "RRR_Grig", "RRR_Grig_ragdoll", "rrr_grig_sfx_attack", "rrr_grig_sfx_hit", "rrr_grig_sfx_death", "rrr_grig_vfx_shadowstep", "rrr_grig_sfx_shadowstepStart", "rrr_grig_sfx_shadowstepEnd", "rrr_grig_sfx_laugh", "rrr_grig_mx_shadowstep" },
                name => Assert.Equal((true, false), (Prefab(name) != null, ObjectDB.instance.GetItemPrefab(name) != null)));
            // Attack items must be in ObjectDB only, not in ZNetScene.
            Assert.All(new[] { "rrr_grig_atk_swipe1", "rrr_grig_atk_swipe2", "rrr_grig_atk_shadowstep" },
                name => Assert.Equal((false, true), (Prefab(name) != null, ObjectDB.instance.GetItemPrefab(name) != null)));
            // The marker prefab must carry exactly one RRRShadowstep, however many times loading
            // has run.
            Assert.Single(Prefab("rrr_grig_mx_shadowstep").GetComponentsInChildren<RRRShadowstep>());
        }

        [Fact]
        public void OutsideTheMainScene_LateAndCustomMobLoadsDoNothing()
        {
            // Without a "Loading:" line in the log, the custom-mob loader has not read any file in
            // the start scene.
            string log = Host.Log(() => host.Load("start"));
            Assert.DoesNotContain("Loading:", log);
            // With both registries joined and duplicates removed, only the horn from the early
            // load is left.
            Assert.Equal(new[] { "RRR_GrigHorn" }, ZNetScene.instance.m_prefabs.Concat(ObjectDB.instance.m_items).Select(p => p.name).Distinct());
        }

        [Fact]
        public void Shadowstep_TeleportsTheGrigRoundItsTarget()
        {
            host.Load();
            // The target stands at (10, 0, 10) facing +x.
            Character target = Object.Instantiate(Prefab("Troll"), new Vector3(10, 0, 10), Quaternion.AngleAxis(90, new Vector3(0, 1, 0))).GetComponent<Character>();
            // From x = 5, west of the target, the Grig must land at x = 12 and face -x; from x =
            // 15 it must land at x = 8 and face +x; each time it lands 2 units past the target,
            // facing back toward it.
            foreach (var (from, to, facing) in new[] { (5f, 12f, -1f), (15f, 8f, 1f) })
            {
                GameObject grig = Object.Instantiate(Prefab("RRR_Grig"), new Vector3(from, 0, 10), Quaternion.identity);
                // The marker reads its target from the MonsterAI of its parent, so the target is
                // set first.
                grig.GetComponent<MonsterAI>().m_targetCreature = target;
                // The marker is parented to the Grig because Start treats its parent as the
                // caster.
                GameObject marker = Object.Instantiate(Prefab("rrr_grig_mx_shadowstep"), grig.transform);
                // Start and FixedUpdate are called with SendMessage, so the test controls exactly
                // how many steps pass.
                marker.SendMessage("Start");
                for (int step = 1; step <= 101; step++)
                {
                    marker.SendMessage("FixedUpdate");
                    // The Grig stays at its start for steps 1 to 7 and is at the destination from
                    // step 8 on; y and z never change.
                    Near(new Vector3(step < 8 ? from : to, 0, 10), grig.transform.position);
                    // The timer adds up 0.02 s a step, so it passes 2 s at step 100 or 101.
                    if (step != 100)
                    {
                        // The bool cast uses Unity's existence check, so the marker must exist up
                        // to step 99 and be destroyed at step 101.
                        Assert.Equal(step < 100, (bool)marker);
                    }
                }
                // After the jump the Grig faces the target.
                Near(new Vector3(facing, 0, 0), grig.transform.forward);
            }
        }

        [Fact]
        public void Shadowstep_WithoutTargetParentOrCaster_WarnsAndRemovesTheMarker()
        {
            host.Load();
            GameObject grig = Object.Instantiate(Prefab("RRR_Grig"));
            // This Grig has no target set.
            GameObject noTarget = Object.Instantiate(Prefab("rrr_grig_mx_shadowstep"), grig.transform);
            // This marker's parent is a plain object with no MonsterAI.
            GameObject wrongParent = Object.Instantiate(Prefab("rrr_grig_mx_shadowstep"), new GameObject("rock").transform);
            // Both warnings come from Start alone.
            Assert.Contains("No target for shadowstep.", Host.Log(() => noTarget.SendMessage("Start")));
            Assert.Contains("Shadowstep had wrong parent.", Host.Log(() => wrongParent.SendMessage("Start")));

            grig.GetComponent<MonsterAI>().m_targetCreature = Object.Instantiate(Prefab("Troll")).GetComponent<Character>();
            GameObject casterGone = Object.Instantiate(Prefab("rrr_grig_mx_shadowstep"), grig.transform);
            casterGone.SendMessage("Start");
            // The caster is destroyed after Start, so the next FixedUpdate finds it gone.
            Object.Destroy(grig);
            Assert.Contains("No caster for shadowstep (probably dead).", Host.Log(() => casterGone.SendMessage("FixedUpdate")));
            // The check uses == null, which Unity overloads to be true for destroyed objects;
            // Assert.Null would only check the C# reference.
            Assert.All(new[] { noTarget, wrongParent, casterGone }, marker => Assert.True(marker == null));
        }

        [Fact]
        public void CustomMobs_AreBuiltFromTheConfigFolder_ButNotTheExportedTemplates()
        {
            string log = Host.Log(() => host.Load());
            // The log must give the full path of each custom file it loads.
            Assert.Contains("Loading: " + Path.Combine(host.ConfigPath, "mobs", "rrrmonsters.custom.BigTroll.json"), log);
            Character mob = Prefab("Custom_BigTroll").GetComponent<Character>();
            // m_speed is not in the JSON, so it must be taken from the Troll base.
            Assert.Equal(("Big Troll", 999f, 9f, Prefab("Troll").GetComponent<Character>().m_speed), (mob.m_name, mob.m_health, mob.m_runSpeed, mob.m_speed));
            Assert.Null(Prefab("Custom_Ghost"));
        }

        [Fact]
        public void TemplateExport_WritesTheListedPrefabs_AndWarnsForAnUnknownOne()
        {
            // The list mixes ", " and ",", so each name has to be trimmed; NoSuchPrefab matches no
            // prefab.
            host.Set("PrefabNames", "Troll, Ghost,NoSuchPrefab");
            string log = Host.Log(() => host.Load());
            // The list is cleared and reloaded at once so later tests start with an empty export
            // list.
            host.Set("PrefabNames", "");
            host.Load();
            Assert.Contains("No template to export for prefab: NoSuchPrefab", log);
            foreach (var (name, health) in new[] { ("Troll", 600f), ("Ghost", 60f) })
            {
                // Templates are written directly into the config folder, not into the mobs
                // sub-folder.
                JObject template = JObject.Parse(File.ReadAllText(Path.Combine(host.ConfigPath, $"rrrmonsters.custom.Exported.{name}.json")));
                // Each template holds its base prefab name and that prefab's health, 600 for Troll
                // and 60 for Ghost.
                Assert.Equal((name, health), ((string)template["m_basePrefab"], (float)template["m_health"]));
            }
            // No file is written for the unknown name.
            Assert.False(File.Exists(Path.Combine(host.ConfigPath, "rrrmonsters.custom.Exported.NoSuchPrefab.json")));
        }
    }
}
