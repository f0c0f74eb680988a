/*
 * Battle enumerations for sides, battle types and phases, run modes, skill timing, projectile and
 * effect movement, and item-use results. E_Flash is declared outside the namespace.
 */
namespace ZalviMex
{
    public enum E_Side { Player, Enemy }

    public enum eBattleType { PVE, PVP, Raid }

    public enum eBattleStatus { WAITING, STARTROUND, PROGRESS, PICKTARGET, PERFORM, ENDROUND }

    public enum E_RunMode { Attack, Retreat }

    public enum eSkillActiveTiming { Attacking, RoundEnd }

    public enum eProjectilePosition { Bone, Target, TargetSingle, Far }

    public enum eEffectMoveType { Line }

    public enum eItemMessageType { OK, NoTarget }
}

// 全螢幕閃光的種類, 對應 FlashUI.FlashList 的序號
public enum E_Flash { Red, Strong }
