/*
 * Panel for choosing equipment or material icons from an icon list with a sort control. Refresh
 * stores the selection kind in Type. SelectionChangeCallback has a protected setter, so only this
 * class or a subclass can assign it.
 */
using System;
using System.Collections.Generic;

namespace UGui
{
	public class MaterialSelectionPanel : BaseUiPanel
	{
		public enum ESelectionType
		{
			Equip,
			Material
		}

		public const string Name = "UGuiPrefabs/MaterialSelectionPanel";

		public GeneralIconListUI GeneralIconListUi;

		public SortUI SortUi;

		public MaterialSelectionPanel.ESelectionType Type
		{
			get;
			protected set;
		}

		public Action<List<GeneralIcon>> SelectionChangeCallback
		{
			get;
			protected set;
		}

		public void Refresh(MaterialSelectionPanel.ESelectionType inType, Action<List<GeneralIcon>> inSelectionChangeCallback)
		{
			this.Type = inType;
		}

		public void OnButtonCloseClicked()
		{
		}

		public void ButtonConfirmClicked()
		{
		}
	}
}
