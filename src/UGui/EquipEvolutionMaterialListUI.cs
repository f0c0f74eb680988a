/*
 * Lists the evolution materials of an equipment: each entry of Equip.Info.Formula is shown, in
 * order, by the matching EquipEvolutionMaterialUI in the grid. A null or empty equipment hides all
 * material icons instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class EquipEvolutionMaterialListUI : MonoBehaviour
	{
		public EquipEvolutionMaterialUI PrefabIcon;
		public GridLayoutGroup Container;

		public unitEquip Equip { get; protected set; }

		public List<EquipEvolutionMaterialUI> MaterialUis { get; protected set; }

		public void Refresh(unitEquip inEquip)
		{
			Equip = inEquip;

			if (unitEquip.IsNullOrEmpty(Equip))
			{
				Container.gameObject.HideComponentsInChildren(PrefabIcon);
				return;
			}

			var array = Equip.Info.Formula;

			MaterialUis = Container.gameObject.GetComponentsInChildren(PrefabIcon, array.Length);

			for (var i = 0; i < array.Length; i++)
			{
				var gift = array[i];

				var ui = MaterialUis[i];

				ui.Refresh(gift);
			}
		}
	}
}
