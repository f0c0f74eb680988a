using UnityEngine;

/// <summary>
/// Utility Class For Game Formula
/// </summary>
public class FormulaUtility {
	/// <summary>
	/// Calculate Value Of Attack Point
	/// </summary>
	/// <returns>value</returns>
	public static int AttackPoint(int _orinAtk){
		int result = 0;

		// Random.Range with floats includes both ends, so the value lands within ±15% of the input
		// before flooring: 100 gives 85 to 115.
		result = Mathf.FloorToInt ((float)_orinAtk * Random.Range (0.85f, 1.15f));

		return result;
	}

	/// <summary>
	/// Get Level By Rank
	/// </summary>
	/// <returns>The level.</returns>
	/// <param name="inType">In type.</param>
	/// <param name="inTotalExp">In total exp.</param>
	/// <param name="inLevel">In level.</param>
	public static int GetLevelByClass(E_GrowClass inType, int inTotalExp, int inLevel = 1) {
		// Mathf.Clamp with the value as its own upper bound only lifts values below 1 up to 1;
		// larger start levels pass through unchanged.
		int retLevel = Mathf.Clamp(inLevel, 1, inLevel);

		//Cal level by total exp
		int retExp = inTotalExp;

		// Walks the class table one level at a time, subtracting each level's Exp. It stops at a
		// row whose Level is 0, or when the remaining exp is below that level's cost. With a cost
		// of 100 per level, 250 exp from level 1 returns 3. Zero or negative exp returns the start
		// level.
		while (retExp > 0) {
			baseClassList curClass = ManagerData.GameData.GetClass(inType, retLevel);

			//클래스 리스트 끝
			if (curClass.Level == 0)
				break;

			//셋팅
			if (retExp < curClass.Exp) {
				break;
			}

			//다음 레벨로
			retLevel += 1;

			//순차적으로 레벨 계산 - 진화에 의한 경험치 제외
			retExp -= curClass.Exp;
		}
		return retLevel;
	}

	/// <summary>
	/// Gets the level by class.
	/// </summary>
	/// <returns>The level by class.</returns>
	/// <param name="inType">In type.</param>
	/// <param name="inTotalExp">In total exp.</param>
	/// <param name="outRankExp">Out rank exp.</param>
	/// <param name="outRankExpMax">Out rank exp max.</param>
	/// <param name="inStartLevel">In start level.</param>
	public static int GetLevelByClass(E_GrowClass inType, int inTotalExp, out int outRankExp, out int outRankExpMax, int inStartLevel = 1) {
		int retLevel = Mathf.Clamp(inStartLevel, 1, inStartLevel);

		//Cal level by total exp
		int retExp = inTotalExp;

		// If the loop never runs (total exp of 0 or less), outRankExp is the total and
		// outRankExpMax stays 1.
		outRankExp = inTotalExp;
		outRankExpMax = 1;

		while (retExp > 0) {
			baseClassList curClass = ManagerData.GameData.GetClass(inType, retLevel);
			// This is set before the end-of-table check, so at the table's end it holds that row's
			// Exp.
			outRankExpMax = curClass.Exp;

			//클래스 리스트 끝
			if (curClass.Level == 0)
				break;

			//셋팅
			if (retExp < curClass.Exp) {
				break;
			}

			//다음 레벨로
			retLevel += 1;

			//순차적으로 레벨 계산 - 진화에 의한 경험치 제외
			retExp -= curClass.Exp;

			//순차적으로 계산한 Rank Exp는 표기될 각 랭크의 exp만큼 차감
			outRankExp = outRankExp - curClass.Exp;
		}
		return retLevel;
	}

	/// <summary>
	/// Get Exp By Rank
	/// </summary>
	/// <returns>The exp by level.</returns>
	/// <param name="inType">In type.</param>
	/// <param name="inLevel">In level.</param>
	public static int GetExpByClass(E_GrowClass inType, int inLevel) {
		int retLevel = Mathf.Clamp(inLevel, 1, inLevel);

		//Cal level by total exp
		int retExp = 0;

		// Sums Exp for levels inLevel-1 down to 0, skipping rows whose Level is 0. Starting from
		// level 1, this gives the total that GetLevelByClass needs to reach inLevel.
		while (retLevel > 0) {
			retLevel--;
			baseClassList curClass = ManagerData.GameData.GetClass(inType, retLevel);

			//클래스 리스트 끝
			if (curClass.Level == 0)
				continue;

			retExp += curClass.Exp;
		}
		return retExp;
	}
}
