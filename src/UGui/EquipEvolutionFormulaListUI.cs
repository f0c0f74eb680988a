/*
 * Fills a grid with one icon per evolution ID of an equipment and keeps one icon focused. Refresh
 * loads and names each icon, then focuses the first one. SetFocus clears Focus on every other icon
 * in Icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class EquipEvolutionFormulaListUI : MonoBehaviour
	{
		public EquipEvolutionFormulaUI PrefabIcon;
		public GridLayoutGroup Container;

		private string _prefabName = string.Empty;

		public List<EquipEvolutionFormulaUI> Icons { get; protected set; }

		// 目前 Focus 狀態
		public EquipEvolutionFormulaUI FocusIcon { get; protected set; }

		public void Refresh(unitEquip inEquip)
		{
			// 尚未設定前綴詞
			if (string.IsNullOrEmpty(_prefabName))
				_prefabName = PrefabIcon.name;

			// 刷新前先全部隱藏
			if (inEquip == null || inEquip.Evolutions == null)
			{
				Container.gameObject.HideComponentsInChildren(PrefabIcon);
				return;
			}

			// Icons is then requested at array.Length and indexed up to array.Length - 1, so the
			// returned list must hold at least that many entries.
			var array = inEquip.Evolutions;

			// 依照目標數量去取得物件
			Icons = Container.gameObject.GetComponentsInChildren(PrefabIcon, array.Length);

			// 設定資料
			for (var i = 0; i < array.Length; i++)
			{
				// 目前的圖
				var icon = Icons[i];

				// 目前可進化id
				var evolutionId = array[i];

				// 刷新目前圖示資料
				icon.Refresh(evolutionId);
				icon.Focus = false;

				// Names follow the prefab name captured on the first Refresh, giving "<prefab>_0",
				// "<prefab>_1" and so on.
				icon.name = _prefabName + "_" + i;
			}

			if (Icons.Count > 0)
				SetFocus(Icons[0]);
		}

		public void SetFocus(EquipEvolutionFormulaUI inIcon)
		{
			foreach (var icon in Icons)
				icon.Focus = icon == inIcon;

			FocusIcon = inIcon;
		}
	}
}
