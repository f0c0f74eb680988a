/*
 * Represents one way to pay for a guild investment, showing its cost type, formatted amount and
 * shop image. It also checks whether the player holds enough of that currency.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
	public class InvestMethodIcon : MonoBehaviour
	{
		public Text CostTypeText;
		public EnumText CostEnumText;
		public Text CostAmountText;
		public Image CostMethodImage;
		public TextColor CostColor;
		public GameObject FocusRect;

		public bool Focus { get { return UIHelper.GetActive(FocusRect); } set { UIHelper.SetActive(FocusRect, value); } }
		public GuildItemTableData Data { get; protected set; }

		public void Refresh(GuildItemTableData inData)
		{
			Data = inData;

			UIHelper.SetEnum(CostEnumText, Data.CostType);
			// N0 adds group separators with no decimals, e.g. 12000 becomes 12,000 under an
			// English culture.
			UIHelper.SetText(CostAmountText, string.Format("{0:N0}", Data.CostCount));
			ManagerBundle.GameBundle.GetSpriteAsync(Data.ImageShopName, E_BundleKind.Shops, CostMethodImage);
		}

		public bool ResourceEnougth
		{
			get
			{
				if (Data == null)
					return false;
				// Only coin, crystal and friend coin are checked; any other cost kind keeps -1, so
				// the check fails for any cost of zero or more.
				int ownCost = -1;
				switch (Data.eCostType)
				{
					case E_CostKind.Coin:
						ownCost = ManagerSave.Player.PlayerCoin;
						break;
					case E_CostKind.Crystal:
						ownCost = ManagerSave.Player.PlayerCrystal;
						break;
					case E_CostKind.FriendCoin:
						ownCost = ManagerSave.Player.FriendCoin;
						break;
				}
				return ownCost >= Data.CostCount;
			}
		}
	}
}
