/*
 * Extension methods on FighterCommander that choose the skill ID a fighter uses, map an ID back to
 * a skill, remove buffs and scale an effect value by the mark count. Active selection picks
 * uniformly among Initiative talents. Passive selection keeps Passive, Permanent talents that pass
 * a chance roll and a launch-condition check, and falls back to the normal attack ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZalviMex
{

	public static class FighterCommanderHelper
	{
		public static baseSkill GetNowTalent(this FighterCommander fighter, int inSkillID)
		{
			for (int i = 0; i < fighter.Talents.Count; i++)
			{
				if (fighter.Talents[i].ID == inSkillID)
				{
					return fighter.Talents[i];
				}
			}

			// An ID that matches no talent resolves to the normal attack skill.
			return fighter.NormalAttack;
		}

		public static int PickActiveSkillId(this FighterCommander fighter)
		{
			List<int> initCandidate = new List<int>();
			int rndVar = 0;
			for (int i = 0; i < fighter.Talents.Count; i++)
			{
				if (fighter.Talents[i].SkillStartup == E_Skill_Startup.Initiative)
				{
					// Stores the talent's position rather than its ID, and the ID is read after
					// the draw.
					initCandidate.Add(i);
				}
			}

			// Integer Random.Range excludes its upper bound, so three candidates yield an index of
			// 0, 1 or 2.
			rndVar = UnityEngine.Random.Range(0, initCandidate.Count);
			return fighter.Talents[initCandidate[rndVar]].ID;
		}

		public static int PickPassiveSkillId(this FighterCommander fighter, FighterCommander refFighter = null)
		{
			// An imprisoned fighter can only use its normal attack.
			if (fighter.IsDebuffExist(E_SkillKind_Target.Imprison))
			{
				return fighter.NormalAttackID;
			}
			List<int> passiveCandidate = new List<int>();
			for (int i = 0; i < fighter.Talents.Count; i++)
			{
				baseSkill tAbility = fighter.Talents[i];
				// The && operators short-circuit, so the launch condition is evaluated only for
				// talents whose chance roll succeeded.
				if (tAbility.SkillStartup == E_Skill_Startup.Passive && tAbility.LaunchCondition.Timing == E_LaunchTiming.Permanent && BattleHelper.RandomRange100(tAbility.UseChance) && BattleHelper.SkillConditionCheck(tAbility.LaunchCondition, fighter, refFighter, 0))
				{
					passiveCandidate.Add(tAbility.ID);
				}
			}
			if (passiveCandidate.Count == 0)
			{
				return fighter.NormalAttackID;
			}
			else
			{
				return passiveCandidate[UnityEngine.Random.Range(0, passiveCandidate.Count)];
			}
		}

		/// <summary>
		/// Uses the same filter as PickPassiveSkillId but returns every qualifying ID instead of
		/// one random pick, and the result always has at least one entry.
		/// </summary>
		public static List<int> PickPassiveSkillIdList(this FighterCommander fighter, FighterCommander refFighter = null)
		{
			if (fighter.IsDebuffExist(E_SkillKind_Target.Imprison))
			{
				return new List<int>() { fighter.NormalAttackID };
			}
			List<int> passiveCandidate = new List<int>();
			for (int i = 0; i < fighter.Talents.Count; i++)
			{
				baseSkill tAbility = fighter.Talents[i];
				if (tAbility.SkillStartup == E_Skill_Startup.Passive && tAbility.LaunchCondition.Timing == E_LaunchTiming.Permanent && BattleHelper.RandomRange100(tAbility.UseChance) && BattleHelper.SkillConditionCheck(tAbility.LaunchCondition, fighter, refFighter, 0))
				{
					passiveCandidate.Add(tAbility.ID);
				}
			}
			if (passiveCandidate.Count == 0)
			{
				passiveCandidate.Add(fighter.NormalAttackID);
			}

			return passiveCandidate;
		}

		//Remove All Buff
		#region RemoveAllBuff
		public static void RemoveAllBuffExceptInvalidType(this FighterCommander fighter)
		{
			// Loops over a snapshot of the keys, so BuffMap itself is not enumerated while
			// RemoveBuff runs.
			List<E_SkillKind_Target> currKeys = fighter.BuffMap.Keys.ToList<E_SkillKind_Target>();
			for (int i = 0; i < currKeys.Count; i++)
			{
				// Invisible and each listed Invalid kind are kept, and any other key is removed.
				if (currKeys[i] != E_SkillKind_Target.Invisible &&
				currKeys[i] != E_SkillKind_Target.ConfusionInvalid &&
				currKeys[i] != E_SkillKind_Target.FascinationInvalid &&
				currKeys[i] != E_SkillKind_Target.PoisonInvalid &&
				currKeys[i] != E_SkillKind_Target.ParalysisInvalid &&
				currKeys[i] != E_SkillKind_Target.ImprisonInvalid &&
				currKeys[i] != E_SkillKind_Target.FreezeInvalid &&
				currKeys[i] != E_SkillKind_Target.BurnInvalid &&
				currKeys[i] != E_SkillKind_Target.DisableInvalid &&
				currKeys[i] != E_SkillKind_Target.ControlInvalid &&
				currKeys[i] != E_SkillKind_Target.SwitchPropertyInvalid)
				{
					fighter.RemoveBuff(currKeys[i]);
				}
			}
		}
		#endregion

		public static int GetEffectValueByMark(this FighterCommander fighter, int inEffectValue, int inMarkValue)
		{
			int effectVal = inEffectValue;
			// Adds inMarkValue per counted MarkSymbol debuff, so effect 100, mark 20 and 3 marks
			// give 160.
			effectVal += inMarkValue * fighter.GetDebuffStatusCount(E_SkillKind_Target.MarkSymbol);
			return effectVal;
		}
	}
}
