/*
 * Holds an ordered list of attack indices and an enemy-AI flag, and Reset clears both.
 */
using System.Collections.Generic;

namespace ZalviMex
{
	public class AttackInfo
	{
		public bool IsEnemyAI;

		public List<int> OrderList;

		public AttackInfo()
		{
			IsEnemyAI = false;
			OrderList = new List<int>();
		}

		public void Reset()
		{
			IsEnemyAI = false;
			ClearOrder();
		}

		public void ClearOrder()
		{
			OrderList.Clear();
		}

		public void AddAttack(int inIdx)
		{
			OrderList.Add(inIdx);
		}

		public void AddAttack(List<int> inList)
		{
			// Replaces the list with a copy instead of appending, so later changes to inList do
			// not reach OrderList.
			OrderList = new List<int>(inList);
		}

		public void SetIsEnemyAI(bool inValue)
		{
			IsEnemyAI = inValue;
		}
	}
}
