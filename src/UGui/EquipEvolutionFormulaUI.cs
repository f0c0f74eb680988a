/*
 * Shows one evolution target: the property icon and star count from the equipment data for
 * EvolutionId, plus a focus highlight. Setting Focus toggles the highlight at once. Refresh also
 * creates the highlight from FocusPrefab the first time it runs.
 */
using UnityEngine;

using BaseInfo = baseEquip;

namespace UGui
{
	public class EquipEvolutionFormulaUI : MonoBehaviour
	{
		public GameObject FocusPrefab;
		[HideInInspector]
		public GameObject FocusObject;
		public EnumIcon PropertyIcon;
		public StarUI StarUi;

		// Focus 狀態
		private bool _focus;

		// 裝備基礎資訊
		public BaseInfo EquipInfo { get; protected set; }

		public bool Focus
		{
			get { return _focus; }
			set
			{
				_focus = value; 
				RefreshFocus();
			}
		}

		// 目標進化id
		public int EvolutionId { get; protected set; }

		public void Refresh(int inEvolutionId)
		{
			LoadFocusObject();

			EvolutionId = inEvolutionId;
			EquipInfo = ManagerData.GameData.GetEquip(EvolutionId);
			UIHelper.SetEnum(PropertyIcon, (int) EquipInfo.Property);
			if (StarUi != null)
				StarUi.SetStar(EquipInfo.Star);
		}

		protected void LoadFocusObject()
		{
			if (FocusObject == null && FocusPrefab != null)
			{
				// Created once as a child placed at z = -1, then reused by later refreshes.
				FocusObject = Instantiate(FocusPrefab);
				FocusObject.transform.SetParent(transform, false);
				FocusObject.transform.localPosition = new Vector3(0, 0, -1);
			}
			RefreshFocus();
		}

		public void RefreshFocus()
		{
			UIHelper.SetActive(FocusObject, _focus);
		}
	}
}
