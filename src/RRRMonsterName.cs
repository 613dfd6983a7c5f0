/*
 * Monster identifiers, used as config keys and as cloned prefab names.
 */
namespace RRRMonsters
{
    public enum RRRMonsterName
    {
        RRR_GDThornweaver,
        RRR_GhostVengeful,
        RRR_TrollTosser,
        RRR_Grig
    }
}
