/*
 * Turns a clone of Ghost into the Vengeful Ghost. It moves 1.5 times faster, its health is set
 * from Enemy.BasicHealth(3), and a single slash-and-fire item becomes its random weapon. It also
 * gets dark red smoke and red lights. Unlike the other clones, it gets no ragdoll swap.
 */
using RRRCore.Balance;
using RRRMonsters;
using UnityEngine;

namespace RRRMonsters.monster
{
    internal static class GhostVengeful
    {
        internal static string OriginalName = "Ghost";        
        private static float Health = Enemy.BasicHealth(3);
        /// <summary>
        /// Each hit deals 0.75 slash plus 0.4 fire, which is 1.15 times the base damage in total.
        /// </summary>
        private static float MeleeDmgSlash = Enemy.BasicDamage(3) * 0.75f;
        private static float MeleeDmgFire = Enemy.BasicDamage(3) * 0.4f;

        internal static void LateLoadGhostVengeful(GameObject clone)
        {
            Character c = clone.GetComponent<Character>();
            c.m_name = "Vengeful Ghost";
            c.m_health = Health;
            // Movement scales by 1.5; for example, a speed of 4 becomes 6.
            c.m_acceleration = c.m_acceleration * 1.5f;
            c.m_speed = c.m_speed * 1.5f;
            c.m_walkSpeed = c.m_walkSpeed * 1.5f;
            c.m_runSpeed = c.m_runSpeed * 1.5f;
            ((Humanoid)c).m_randomWeapon = new GameObject[] { DesignBurnAttack() };

            var myParticles = clone.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in myParticles)
            {
                if (particle.gameObject.name == "evil_smoke")
                { 
                    // MainModule and its start colour are structs, so the edited colour must be
                    // assigned back to main.startColor to take effect.
                    var main = particle.main;
                    var myColor = main.startColor;
                    myColor.color = new Color(0.5f, 0f, 0f, 1f);
                    main.startColor = myColor;
                }
            }

            Light[] lights = clone.GetComponentsInChildren<Light>();
            foreach (var light in lights)
            {
                if (light.gameObject.name == "Point light")
                { 
                    light.color = Color.red;
                    light.intensity = 2f;
                }
            }
        }

        private static GameObject DesignBurnAttack()
        {
            GameObject burnAtk = RRRCore.RRRLateLoadPrefabs.Clone("Ghost_attack", string.Format("{0}_attack", RRRMonsterName.RRR_GhostVengeful), true, true);

            ItemDrop d = burnAtk.GetComponent<ItemDrop>();
            d.m_itemData.m_shared.m_damages.m_slash = MeleeDmgSlash;
            d.m_itemData.m_shared.m_damages.m_fire = MeleeDmgFire;

            return burnAtk;
        }
    }
}
