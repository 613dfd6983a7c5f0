/*
 * Registers the Grig, which is built from bundled prefabs rather than a clone, and implements its
 * shadowstep teleport. EarlyLoadGrig registers the horn. LateLoadGrig passes the creature, ragdoll
 * and attack prefabs through RRRReplaceRefHandler, registers them along with the sound and effect
 * prefabs, and adds RRRShadowstep to the shadowstep marker. When the marker starts under a parent
 * with MonsterAI, it detaches and picks a spot 2 units behind or in front of that AI's target. It
 * moves the parent there after 0.15 s and removes itself after 2 s.
 */
using BepInEx;
using RRRCore;
using UnityEngine;

namespace RRRMonsters.monster
{
    internal static class Grig
    {
        internal static void EarlyLoadGrig()
        {
            GameObject grigHorn = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/RRR_GrigHorn.prefab");
            Plugin.log.LogWarning(RRRCore.Util.IsNotNull(grigHorn));
            RRRCore.RRREarlyLoadPrefabs.Add(grigHorn, true, true);
        }

        internal static void LateLoadGrig()
        {
            #region Load Prefab Base Asset Objects and register with LateLoadPrefabs

            // Only the creature, its ragdoll and the three attacks go through ProcessReplaceRefs;
            // the sound and effect prefabs below are registered as loaded.
            var grig = RRRReplaceRefHandler.ProcessReplaceRefs(Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/RRR_Grig.prefab"));
            RRRCore.RRRLateLoadPrefabs.Add(grig, true, false);

            var ragdoll = RRRCore.RRRReplaceRefHandler.ProcessReplaceRefs(Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/RRR_Grig_ragdoll.prefab"));
            RRRCore.RRRLateLoadPrefabs.Add(ragdoll, true, false);

            var atk_swipe1 = RRRReplaceRefHandler.ProcessReplaceRefs(Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_atk_swipe1.prefab"));
            RRRCore.RRRLateLoadPrefabs.Add(atk_swipe1, false, true);
            var atk_swipe2 = RRRReplaceRefHandler.ProcessReplaceRefs(Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_atk_swipe2.prefab"));
            RRRCore.RRRLateLoadPrefabs.Add(atk_swipe2, false, true);
            var atk_shadowstep = RRRReplaceRefHandler.ProcessReplaceRefs(Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_atk_shadowstep.prefab"));
            RRRCore.RRRLateLoadPrefabs.Add(atk_shadowstep, false, true);

            var sfx_attack = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_sfx_attack.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(sfx_attack, true, false);
            var sfx_hit = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_sfx_hit.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(sfx_hit, true, false);
            var sfx_death = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_sfx_death.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(sfx_death, true, false);
            var vfx_shadowstep = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_vfx_shadowstep.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(vfx_shadowstep, true, false);
            var sfx_shadowstepStart = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_sfx_shadowstepStart.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(sfx_shadowstepStart, true, false);
            var sfx_shadowstepEnd = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_sfx_shadowstepEnd.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(sfx_shadowstepEnd, true, false);
            var sfx_laugh = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_sfx_laugh.prefab");
            RRRCore.RRRLateLoadPrefabs.Add(sfx_laugh, true, false);

            var mx_shadowstep = Plugin.Assets.LoadAsset<GameObject>("Assets/Prefabs/grig/rrr_grig_mx_shadowstep.prefab");
            // The check keeps a repeated call from adding a second RRRShadowstep to the same
            // loaded asset.
            if (mx_shadowstep.GetComponent<RRRShadowstep>() == null)
            {
                mx_shadowstep.AddComponent(typeof(RRRShadowstep));
            }
            RRRCore.RRRLateLoadPrefabs.Add(mx_shadowstep, true, false);

            #endregion
        }
    }

    /// <summary>
    /// Per-marker state. view limits all work to the owner, grig and monsterAI are set in Start,
    /// timer counts seconds of fixed updates, and moved makes the teleport happen only once.
    /// </summary>
    public class RRRShadowstep : MonoBehaviour
    {
        private ZNetView view;
        private GameObject grig;
        private MonsterAI monsterAI;
        private float timer;
        private bool moved;

        private void Start()
        {
            view = GetComponent<ZNetView>();
            // Non-owners stop here, and since FixedUpdate repeats the same check, they never act
            // on the marker.
            if (!view.IsValid() || !view.IsOwner()) { return; }

            Transform parent = transform.parent;
            // Detaching keeps the marker in place when the Grig moves. It also makes its
            // localPosition equal its world position, which the position maths below relies on.
            transform.parent = null;
            // check shadowstep is correctly initialized
            if (parent == null || parent.gameObject.GetComponent<MonsterAI>() == null)
            {
                Fail("Shadowstep had wrong parent.");
                return;
            }

            grig = parent.gameObject;
            monsterAI = grig.GetComponent<MonsterAI>();
            // The marker aims at whatever the Grig's AI is targeting at this moment; with no
            // target, there is no teleport.
            Character target = monsterAI.m_targetCreature;
            if (!target)
            {
                Fail("No target for shadowstep.");
                return;
            }

            // shadowstep end effect
            ZSFX sfx_end = Instantiate(ZNetScene.instance.GetPrefab("rrr_grig_sfx_shadowstepEnd"), transform.position, Quaternion.identity).GetComponent<ZSFX>();
            sfx_end.m_minDelay = 0.5f;
            sfx_end.m_maxDelay = 0.5f;

            /* To check where Grig stands relative to the target, we compute
             * the dot product of the vector V from the target to Grig with the
             * target's forward unit vector F (horizontal plane only, Vy = 0).
             *
             * V . F >= 0: Grig is in front of (or beside) the target.
             * V . F <  0: Grig is behind the target.
             */
            Vector3 pos = transform.localPosition; // Grig's localPosition
            Vector3 targetPos = target.transform.localPosition; // Target's localPosition
            // Zero out y, considering only the horizontal projection of the target-Grig vector (pos - targetPos)
            pos.y = 0;
            targetPos.y = 0;
            // Example: the target is at the origin facing +z and Grig is at (0,0,5). Then V =
            // (0,0,5) and dot = 5, so the marker goes to (0,0,-2). If Grig is at (0,0,-5), dot =
            // -5 and the marker goes to (0,0,2), turned 180 degrees.
            float dot = Vector3.Dot(pos - targetPos, target.transform.forward); // V . F
            // If Grig is in front of the target: teleport behind the target
            if (dot >= 0)
            {
                // Copying the target's rotation makes the Grig face the target's back.
                transform.localPosition = target.transform.localPosition - target.transform.forward * 2;
                transform.localRotation = target.transform.localRotation;
            }
            // Else: teleport in front of the target and turn to face it
            else
            {
                transform.localPosition = target.transform.localPosition + target.transform.forward * 2;
                transform.localRotation = target.transform.localRotation;
                // Turns the marker half round its own up axis, so it faces the target instead of
                // looking the same way.
                transform.RotateAround(transform.localPosition, transform.up, 180);
            }

            // From here on, sounds play at the destination: start and end at once, then another
            // end and the laugh at 0.25 s.
            Instantiate(ZNetScene.instance.GetPrefab("rrr_grig_sfx_shadowstepStart"), transform.position, Quaternion.identity);
            Instantiate(ZNetScene.instance.GetPrefab("rrr_grig_sfx_shadowstepEnd"), transform.position, Quaternion.identity);

            // One more shadowstep-end sound, at 0.25 s, together with the laugh.
            ZSFX sfx_endEarly = Instantiate(ZNetScene.instance.GetPrefab("rrr_grig_sfx_shadowstepEnd"), transform.position, Quaternion.identity).GetComponent<ZSFX>();
            sfx_endEarly.m_minDelay = 0.25f;
            sfx_endEarly.m_maxDelay = 0.25f;
            ZSFX sfx_laugh = Instantiate(ZNetScene.instance.GetPrefab("rrr_grig_sfx_laugh"), transform.position, Quaternion.identity).GetComponent<ZSFX>();
            sfx_laugh.m_minDelay = 0.25f;
            sfx_laugh.m_maxDelay = 0.25f;
        }

        private void FixedUpdate()
        {
            if (!view.IsValid() || !view.IsOwner())
                return;

            // Unity's null check also catches a destroyed Grig, so a Grig killed mid-step removes
            // the marker.
            if (grig == null)
            {
                Fail("No caster for shadowstep (probably dead).");
                return;
            }

            // move grig to the shadowstep position after a short delay
            timer += Time.fixedDeltaTime;
            // Example: with a fixed step of 0.02 s, the Grig moves on the eighth step, at 0.16 s.
            // The moved flag stops later steps from snapping it back.
            if (timer >= 0.15f && !moved)
            {
                grig.transform.localPosition = transform.localPosition;
                grig.transform.localRotation = transform.localRotation;
                moved = true;
            }
            // After about 2 s of fixed updates the marker removes itself, with no warning logged.
            if (timer >= 2)
            {
                Fail();
            }
        }

        private void Fail(string warning = "")
        {
            // The default empty string means a normal end is not logged.
            if (!warning.IsNullOrWhiteSpace())
            {
                Plugin.log.LogWarning(warning);
            }
            ZNetScene.instance.Destroy(gameObject);
        }
    }
}
