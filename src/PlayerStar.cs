/*
 * Records which star rewards of a battle have been taken, as one flag per slot. The flags are
 * indexed by difficulty level and sized by unitBattleInfo.StarCount.
 */
using System.Collections.Generic;

public class PlayerStar {

	public int Id;
	public List<bool> AlreadyGet;

	public PlayerStar() {
		Id = 0;
		Reset();
	}

	public PlayerStar(int inId, int inLevel) {
		Id = inId;
		Reset();
		SetStar(inLevel);
	}

	public void Reset() {
		// The list is built only when it is null, so calling Reset on a filled object keeps its
		// flags.
		if(AlreadyGet == null) {
			AlreadyGet = new List<bool>();
			for(int i = 0; i < unitBattleInfo.StarCount; i++) { // 三顆星
				AlreadyGet.Add(false);
			}
		}
	}

	public void SetStar(int inLevel) {
		int maxCount = AlreadyGet.Count;
		// A level at or past the number of slots is ignored, and flags are only ever set, never
		// cleared.
		if(inLevel < maxCount) {
			AlreadyGet[inLevel] = true;
		}
	}

	public bool IsRewraded(eBattleDifficulty inLevel) {
		return IsRewarded((int)inLevel);
	}
	public bool IsRewarded(int inLevel) {
		int count = AlreadyGet.Count;
		// Levels past the end read as not rewarded instead of throwing.
		if(inLevel >= count) {
			return false;
		}
		return AlreadyGet[inLevel];
	}
}
