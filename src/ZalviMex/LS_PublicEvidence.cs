/*
 * Declares no members; all behaviour comes from BaseLeaderSkill.
 */
using UnityEngine;

namespace ZalviMex
{
    public class LS_PublicEvidence : BaseLeaderSkill
    {
    }
}
