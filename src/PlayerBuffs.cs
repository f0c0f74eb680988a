/*
 * Keeps the player's buffs as one list in which a buff is identified by its kind and type, with
 * toy buffs also found by the toy place stored in their effect. SetData rebuilds the list from the
 * "buff" array of a JSON object, while UpdateBuffs, UpdateBuff and SetToyBuff merge single server
 * entries into it. Merging copies values into entries that already exist, so references held
 * elsewhere see the change. ToyFinishCount is set only by RefreshBuffsFinishCount, so callers must
 * run it again after changing the list.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviMex.NetworkData;

public class PlayerBuffs {

	public List<BuffData> Buffs = new List<BuffData>();
	public int ToyFinishCount;

	public PlayerBuffs() {
	}

	public void UpdateBuffs(List<BuffData> inBuffs) {
		if(inBuffs == null) return;

		foreach(var it in inBuffs) {
			// A null list is ignored, but a null element reaches UpdateBuff and is dereferenced
			// there.
			UpdateBuff(it);
		}
	}

	public void UpdateBuff(BuffData inBuff) {
		// A match is updated in place. Otherwise a new BuffData is filled from inBuff and stored,
		// so the caller's own object is never added to the list.
		var old = GetBuffData(inBuff.buff_kind, inBuff.buff_type);
		if(old == null) {
			old = new BuffData();
			old.SetData(inBuff);
			Buffs.Add(old);
		}
		else {
			old.SetData(inBuff);
		}
	}

	public BuffData GetBuffData(int inKind, int inType) {
		return Buffs.Find(x => x.buff_kind == inKind && x.buff_type == inType);
	}

	public BuffData GetToyBuff(int inPlaceId) {
		return Buffs.Find(x => x.buff_kind == (int)E_BuffKind.Toy && x.buff_effect != null && x.buff_effect.toyplace == inPlaceId);
	}

	public void SetToyBuff(int inPlaceId, BuffData inBuff) {
		var old = GetToyBuff(inPlaceId);
		// A null inBuff removes the toy buff at that place, if there is one.
		if(inBuff == null) { // 移除
            if (old != null)
            {
                Buffs.Remove(old);
            }
			return;
		}

		if(old == null) {
			old = new BuffData();
			Buffs.Add(old);
		}
		old.SetData(inBuff);
	}

	public void SetData(JSONObject inJson) {
		// The list is replaced before any check, so JSON without a "buff" field, or with an empty
		// one, leaves the player with no buffs.
		Buffs = new List<BuffData>();
		if(!inJson.HasField("buff")) 
			return;
		
		JSONObject json = inJson["buff"];
		if(json.Count <= 0)
			return;
		
		for(int i = 0; i < json.Count; ++i) {
			var data = Util.JsonHelper.JSONObjectToObject<BuffData>(json[i]);
			if(data == null)
				continue;

			// Experience-rate buffs that have already timed out are dropped here rather than
			// stored.
			if(data.Info.EffectKind == E_ShopItemEffect.ExpRate && data.IsTimeOut)
				continue;

			Buffs.Add(data);
		}
	}

	public BuffData GetBuffByKind(int inKind) {
		return Buffs.Find(x => x.buff_kind == inKind);
	}

	public BuffData GetBuffByType(int inKind, int inType) {
		return Buffs.Find(x => x != null && x.buff_kind == inKind && x.buff_type == inType);
	}

	public List<BuffData> GetBuffsByType(int inKind, int inType) {
		return Buffs.FindAll(x => x != null && x.buff_kind == inKind && x.buff_type == inType);
	}

	public BuffData GetBuffByToyPlace(int inPlace) {
		return Buffs == null ? null : Buffs.Find(x => x.Kind == E_BuffKind.Toy && x.buff_effect != null && x.buff_effect.toyplace == inPlace);
	}

	public List<BuffData> GetToyBuffs() {
		return Buffs.FindAll(x => x.Kind == E_BuffKind.Toy);
	}

	public void Remove(int inBuffKind, int inBuffType) {
		// Null entries are removed on every call, whatever kind and type are passed.
		Buffs.RemoveAll(x => x == null || (x.buff_kind == inBuffKind && x.buff_type == inBuffType));
	}

	public void RefreshBuffsFinishCount() {
		// Counts toy buffs whose place is below PostMan and whose status is Collect. For example,
		// two such buffs plus one at PostMan give 2.
		ToyFinishCount = Buffs.FindAll(x => x.buff_kind == (int)ZalviMex.NetworkData.E_BuffKind.Toy && x.buff_effect != null && x.buff_effect.toyplace < (int)E_ToyPlace.PostMan && x.ToyStatus == ZalviMex.NetworkData.E_ToyStatus.Collect).Count;
	}
}
