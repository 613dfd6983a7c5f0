/*
 * Turns a clone of the greydwarf shaman into the Thornweaver, which is faster, has fixed health, a
 * purple look and two new attacks. LateLoadGdThornweaver receives the clone and replaces its
 * default items with a two-shot thorn attack and a poison nova, each built from a cloned game
 * item. It then clones the shaman ragdoll, puts it into the death effects, and gives both bodies
 * the same appearance. Stats are computed once from Enemy.BasicHealth and BasicDamage with
 * argument 3 when the class is first used.
 */
using RRRCore.Balance;
using RRRMonsters;
using UnityEngine;

namespace RRRMonsters.monster
{
    internal static class GDThornweaver
    {
        internal static string OriginalName = "Greydwarf_Shaman";        
        private static Color GlowPurple = new Color(0.6f, 0f, 0.8f);
        /// <summary>
        /// Health is set outright on the clone, so the shaman's own health value is discarded.
        /// </summary>
        private static float Health = Enemy.BasicHealth(3) * 1.25f;
        /// <summary>
        /// Each shot splits into 0.75 pierce plus 0.25 poison, which sums to the full base damage.
        /// The nova deals 1.2 times base damage as poison alone.
        /// </summary>
        private static float ShootDmgPierce = Enemy.BasicDamage(3) * 0.75f;
        private static float ShootDmgPoison = Enemy.BasicDamage(3) * 0.25f;
        private static float NovaDmgPoison = Enemy.BasicDamage(3) * 1.2f;

        internal static void LateLoadGdThornweaver(GameObject clone)
        {
            Character character = clone.GetComponent<Character>();
            character.m_name = "Greydwarf Thornweaver";
            character.m_health = Health;
            // All four movement values scale by the same factor; for example, a run speed of 4
            // becomes 5.
            character.m_acceleration *= 1.25f;
            character.m_speed *= 1.25f;
            character.m_walkSpeed *= 1.25f;
            character.m_runSpeed *= 1.25f;

            ((Humanoid)character).m_defaultItems = new GameObject[] { DesignThornShoot(), DesignPoisonNova() };

            // The corpse is its own prefab, so it is cloned separately under a matching name, or
            // it would keep the shaman's look.
            GameObject ragdoll = RRRCore.RRRLateLoadPrefabs.Clone("Greydwarf_Shaman_ragdoll", clone.name + "_ragdoll");

            // This relies on the shaman's death effect list holding the entry to swap at index 2.
            // A list with fewer than three entries throws here.
            character.m_deathEffects.m_effectPrefabs [2].m_prefab = ragdoll;
            // Appearance is applied to both, so the living creature and its corpse share scale,
            // texture, leaves and glow.
            DesignAppearance(clone);
            DesignAppearance(ragdoll);
        }

        private static GameObject DesignThornShoot()
        {
            // Starts from the gd_king projectile attack, and the settings below turn it into a
            // two-shot spray.
            GameObject shoot = RRRCore.RRRLateLoadPrefabs.Clone("gd_king_shoot", RRRMonsterName.RRR_GDThornweaver.ToString() + "_shoot", true, true);
            var shootShared = shoot.GetComponent<ItemDrop>().m_itemData.m_shared;
            
            shootShared.m_aiAttackRangeMin = 2f;
            shootShared.m_dodgeable = true;
            shootShared.m_blockable = true;
            shootShared.m_damages.m_poison = ShootDmgPoison;
            shootShared.m_damages.m_pierce = ShootDmgPierce;
            shootShared.m_attack.m_attackAnimation = "spray";
            shootShared.m_attack.m_projectileVel = 80;
            shootShared.m_attack.m_attackHeight = 0.8f;
            shootShared.m_attack.m_attackRange = 2.15f;
            shootShared.m_attack.m_attackAngle = 10f;
            shootShared.m_attack.m_attackRayWidth = 1f;
            // Two projectiles fire per attack, the second 0.5 s after the first, and the AI uses
            // the attack from up to 25 units away.
            shootShared.m_attack.m_projectileBursts = 2;
            shootShared.m_attack.m_projectileAccuracy = 1f;
            shootShared.m_attack.m_burstInterval = 0.5f;
            shootShared.m_aiAttackInterval = 2f;
            shootShared.m_aiAttackRange = 25f;
            shootShared.m_aiAttackRangeMin = 1f;
            // Only the start effect is taken from the shaman's own attack item, so casting looks
            // and sounds like the shaman. ObjectDB must already be loaded when this runs.
            ItemDrop shootSfx = ObjectDB.instance.GetItemPrefab("Greydwarf_shaman_attack").GetComponent<ItemDrop>();
            shootShared.m_startEffect     = shootSfx.m_itemData.m_shared.m_startEffect;

            return shoot;
        }

        private static GameObject DesignPoisonNova()
        {
            // Starts from the shaman's heal and turns it into an attack: it targets enemies, deals
            // poison, and loses its status effect.
            GameObject nova = RRRCore.RRRLateLoadPrefabs.Clone("Greydwarf_shaman_heal", RRRMonsterName.RRR_GDThornweaver.ToString() + "_nova", true, true);
            var novaShared = nova.GetComponent<ItemDrop>().m_itemData.m_shared;
            novaShared.m_aiTargetType = ItemDrop.ItemData.AiTarget.Enemy;
            novaShared.m_damages.m_poison = NovaDmgPoison;
            novaShared.m_aiAttackInterval = 6f;
            novaShared.m_aiAttackRange = 5;
            novaShared.m_attackStatusEffect = null;

            // The projectile is also cloned under a new name and swapped in, so the Aoe and colour
            // edits below are made on that clone.
            GameObject novaProjectile = RRRCore.RRRLateLoadPrefabs.Clone(novaShared.m_attack.m_attackProjectile, nova.name + "_proj");
            novaShared.m_attack.m_attackProjectile = novaProjectile;
            Aoe novaAoe = novaProjectile.GetComponent<Aoe>();
            novaAoe.m_dodgeable = true;
            novaAoe.m_hitEnemy = true; 
            novaAoe.m_hitOwner = false;
            novaAoe.m_hitSame = false;
            novaAoe.m_hitFriendly = false;
            novaAoe.m_statusEffect = null;
            novaAoe.m_ttl = 3f;
            novaAoe.m_hitInterval = 1;

            var myParticles = novaProjectile.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in myParticles)
            {
                // flames_world
                if (particle.gameObject.name == "flames_world")
                {
                    // Particle modules and MinMaxGradient are structs, and colorKeys returns an
                    // array copy. Each level is therefore read, changed and assigned back in
                    // reverse order; dropping any assignment leaves the effect unchanged. The
                    // gradient needs at least two keys.
                    var colorOverLifetime = particle.colorOverLifetime;
                    var colorGradient = colorOverLifetime.color;
                    var gradient = colorGradient.gradient;
                    var colorKeys = gradient.colorKeys;
                    colorKeys[0].color = new Color(0.64f, 0.11f, 1.0f);
                    colorKeys[1].color = new Color(0.4f, 0.0f, 0.7f);
                    gradient.colorKeys = colorKeys;
                    colorGradient.gradient = gradient;
                    colorOverLifetime.color = colorGradient;
                }
            }

            Light[] lights = novaProjectile.GetComponentsInChildren<Light>();
            foreach (var light in lights)
            {
                if (light.gameObject.name == "Point light")
                {
                    light.color = GlowPurple;
                }
            }

            return nova;
        }

        private static void DesignAppearance(GameObject clone)
        {
            // Multiplies the existing scale, so a prefab at scale 1 becomes 1.25 on each axis.
            clone.transform.localScale *= 1.25f;

            var meshes = clone.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var mesh in meshes)
            {
                // Cube, Cube.001
                if (mesh.gameObject.name == "Cube" || mesh.gameObject.name == "Cube.001")
                {
                    // A new material instance is assigned before the texture is set, so other
                    // meshes using the shaman's shared material keep their own texture.
                    mesh.sharedMaterial = new Material(mesh.sharedMaterial);
                    mesh.sharedMaterial.mainTexture = Plugin.Assets.LoadAsset<Texture2D>("Assets/Textures/rrr_gdthornweaver_diffuse.png");
                }
            }

            // Borrows the gd_king "branches" effect as falling leaves. One copy is set up under
            // the left hand bone, then that configured copy is duplicated under the right hand.
            // The break stops after the first match, so each hand gets exactly one.
            var gd_particles = ZNetScene.instance.GetPrefab("gd_king").GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in gd_particles)
            {
                if (particle.gameObject.name == "branches")
                {
                    ParticleSystem leafParticles = Object.Instantiate(particle, clone.transform.Find("Visual/Armature.001/root/spine1/spine2/spine3/l_shoulder/l_arm1/l_arm2/l_hand/l_middle1/"));
                    var shape = leafParticles.shape;
                    shape.enabled = false;
                    var main = leafParticles.main;
                    main.gravityModifier = 0.05f;
                    main.maxParticles = 80;
                    main.startLifetime = new ParticleSystem.MinMaxCurve(1.7f, 1.8f);
                    Object.Instantiate(leafParticles, clone.transform.Find("Visual/Armature.001/root/spine1/spine2/spine3/r_shoulder/r_arm1/r_arm2/r_hand/r_middle1/"));
                    break;
                }
            }

            // Copies each light named "Point light" from the Ghost prefab onto the upper spine,
            // centred on the bone and tinted with the purple glow.
            var ghost_lights = ZNetScene.instance.GetPrefab("Ghost").GetComponentsInChildren<Light>();
            foreach (var light in ghost_lights)
            {
                if (light.gameObject.name == "Point light")
                {
                    Light newLight = Object.Instantiate(light, clone.transform.Find("Visual/Armature.001/root/spine1/spine2/spine3/"));
                    newLight.color = GlowPurple;
                    newLight.transform.localPosition = Vector3.zero;
                    newLight.intensity = 2f;
                }
            }

        }
    }
}
