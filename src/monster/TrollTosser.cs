/*
 * Turns a clone of Troll into the Troll Tosser, with 10% more health and 25% more speed. It gets a
 * two-boulder throw for range and a stronger ground slam up close. LateLoadTrollTosser replaces
 * the default items, clears the random item sets, and swaps in a cloned ragdoll. Both bodies then
 * get the new scale and texture.
 */
using RRRCore.Balance;
using RRRMonsters;
using UnityEngine;

namespace RRRMonsters.monster
{
    public static class TrollTosser
    {
        internal static string OriginalName = "Troll";

        internal static void LateLoadTrollTosser(GameObject clone)
        {
            Character character = clone.GetComponent<Character>();
            character.m_name = "Troll Tosser";
            // Scaled from the troll's own value rather than set outright; for example, a health of
            // 600 becomes 660.
            character.m_health = character.m_health * 1.1f;
            character.m_acceleration = character.m_acceleration * 1.25f;
            character.m_speed = character.m_speed * 1.25f;
            character.m_walkSpeed = character.m_walkSpeed * 1.25f;
            character.m_runSpeed = character.m_runSpeed * 1.25f;

            Humanoid humanoid = (Humanoid)character;
            humanoid.m_defaultItems = new GameObject[] { DesignBoulderToss(), DesignGroundSlam() };
            // Emptied so none of the base troll's random item sets remain on the clone.
            humanoid.m_randomSets = new Humanoid.ItemSet[0];

            GameObject ragdoll = RRRCore.RRRLateLoadPrefabs.Clone("Troll_ragdoll", clone.name + "_ragdoll");
            // Index 1 of the troll's death effects is replaced with the ragdoll clone, so the list
            // must have at least two entries.
            character.m_deathEffects.m_effectPrefabs[1].m_prefab = ragdoll;
            DesignAppearance(clone);
            DesignAppearance(ragdoll);
        }        

        private static GameObject DesignBoulderToss()
        {
            GameObject throwAttack = RRRCore.RRRLateLoadPrefabs.Clone("troll_throw", RRRMonsterName.RRR_TrollTosser.ToString() + "_throw", true, true);
            var throwItem = throwAttack.GetComponent<ItemDrop>();
            throwItem.m_itemData.m_shared.m_dodgeable = true;
            throwItem.m_itemData.m_shared.m_blockable = true;
            throwItem.m_itemData.m_shared.m_attack.m_projectileVel = 70f;
            throwItem.m_itemData.m_shared.m_attack.m_projectileBursts = 2;
            throwItem.m_itemData.m_shared.m_attack.m_projectileAccuracy = 6f;
            throwItem.m_itemData.m_shared.m_attack.m_projectileAccuracyMin = 12f;
            // With a burst interval of 0, there is no gap between the two boulders of a throw.
            throwItem.m_itemData.m_shared.m_attack.m_burstInterval = 0f;
            throwItem.m_itemData.m_shared.m_aiAttackInterval = 4f;
            throwItem.m_itemData.m_shared.m_aiAttackRange = 25f;
            // The AI uses the throw only at ranges between 8 and 25 units.
            throwItem.m_itemData.m_shared.m_aiAttackRangeMin = 8f;
            throwItem.m_itemData.m_shared.m_aiPrioritized = true;
            return throwAttack;
        }
   
        private static GameObject DesignGroundSlam()
        {
            GameObject slamAttack = RRRCore.RRRLateLoadPrefabs.Clone("troll_groundslam", RRRMonsterName.RRR_TrollTosser.ToString() + "_slam", true, true);
            var slamItem = slamAttack.GetComponent<ItemDrop>();            
            // Multiplies the base slam's blunt damage, so 60 becomes 72, and leaves its other
            // damage types as they are.
            slamItem.m_itemData.m_shared.m_damages.m_blunt = slamItem.m_itemData.m_shared.m_damages.m_blunt * 1.2f;
            slamItem.m_itemData.m_shared.m_attack.m_attackRange = 6f;
            slamItem.m_itemData.m_shared.m_aiAttackInterval = 2f;
            slamItem.m_itemData.m_shared.m_aiAttackRange = 6f;            
         
            return slamAttack;
        }
     
        private static void DesignAppearance(GameObject clone)
        {
            // Sets the scale outright rather than multiplying it, slightly wider than tall; the
            // ragdoll gets the same values.
            clone.transform.localScale = new Vector3(1.2f, 1.1f, 1.2f);
            
            var meshes = clone.GetComponentsInChildren<SkinnedMeshRenderer>();
            
            foreach (var mesh in meshes)
            {
                if (mesh.gameObject.name == "Body" || mesh.gameObject.name == "Hair")
                {
                    // A fresh material per mesh keeps the new texture off the original troll's
                    // shared material.
                    mesh.sharedMaterial = new Material(mesh.sharedMaterial);
                    mesh.sharedMaterial.mainTexture = Plugin.Assets.LoadAsset<Texture2D>("Assets/Textures/rrr_trolltosser_diffuse.png");
                }
            }
        }
    }
}
