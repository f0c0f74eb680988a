/*
 * Drives the item crafting panel. It lists every recipe from the saved mix-table flags as icons,
 * tracks the focused item and its recipe, and shows up to three material slots and the coin cost.
 * It limits the craft count to what materials and coins allow, and lets the player pick a count
 * with buttons or a scrollbar. The chosen recipe and count are sent to the server, and the
 * returned destroy and reward data is applied before the panel rebuilds itself. A separate
 * coroutine plays a level-up animation after the level panel reports success.
 */
using ObrivelExtensions;
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;
using DG.Tweening;
namespace UGui
{
	/// <summary>
	/// The count fields CanMakeCount, MinMakeCount and CurrectMakeCount are shared between the
	/// refresh methods and the count controls. The refresh methods only ever lower CanMakeCount, so
	/// every path that recomputes it first resets it to 9999.
	/// </summary>
	public class MixItemPanel : BaseUiPanel
	{
		/// <summary>
		/// Prefab path in the same form that ShowPanel receives for the other panels opened below.
		/// </summary>
		public const string Name = "UGuiPrefabs/MixItemPanel";

		public GeneralIcon          IconPrefab;
		public GeneralIconListUI    GeneralIconListUi;
        public SortUI               SortUi;
		public ItemInfoUI           ItemInfoUi;
		/// <summary>
		/// Recipe for the focused item. RefreshItemMixInfo sets it, and the cost display, the
		/// confirm text and the server request all read it.
		/// </summary>
		public baseMix              FocusMixTable;

		public Image                MatImage1;
		public Image                MatImage2;
		public Image                MatImage3;
		public Text                 MatName1;
		public Text                 MatName2;
		public Text                 MatName3;
		public Text                 MatCostCount1;
		public Text                 MatCostCount2;
		public Text                 MatCostCount3;

		public GameObject           CountRoot;
		public Scrollbar            SbCount;
		public Text                 TextCount;
		public Button               ButtonDecrease;
		public Button               ButtonIncrease;
		/// <summary>
		/// Upper bound for the craft count. It starts at 9999 so that each material and coin check
		/// can take the minimum against it.
		/// </summary>
		private int CanMakeCount = 9999;
		private int MinMakeCount = 1;
		private int CurrectMakeCount = 1;
		/// <summary>
		/// Set just before the buttons assign SbCount.value, so that OnScrollBarCountChanged
		/// ignores the next change once instead of recomputing the count from the rounded bar
		/// position.
		/// </summary>
		private bool                _scrollbarSkipChange;

		public Text					TextCanMakeMaxCount;
		public Text                 TextCanMakeMinCount;
		public Text                 TextMakeItemCost;
		public Text                 TextNowOwnCoin;
		public Button MakeItemButton;
		public Text TextCountLess;

		[Header("升級效果")]
		[Tooltip("升級表演時間1(等級彈跳延遲)")]
		public float LevelUpShowTime1;
		[Tooltip("升級表演時間2(等級彈跳)")]
		public float LevelUpShowTime2;
		[Tooltip("升級表演時間3(最後等待)")]
		public float LevelUpShowTime3;
		public GameObject LevelUpShowRoot;
		public GameObject LevelTarget;
		public Vector3 TargetScale;
		public Ease LevelTargetEase;
		public ParticleSystem LevelUpShowVfx;

		/// <summary>
		/// Callback from the caller of Refresh(unitItem, ...). It is invoked with null on close and
		/// then cleared, so it fires at most once per Refresh.
		/// </summary>
		private Action< unitItem >  mCloseCallback;
        private Coroutine          _coroutineLevelUpShow;
		
	#region 武具屬性

		public Action<unitEquip> OnCloseCallback
        {
			get; 
			protected set;
        }

        public List<GeneralIcon> Icons
        {
            get { return GeneralIconListUi.Icons; }
        }

		public bool Result
        {
			get; 
			protected set;
        }

		public GeneralIcon FocusIcon
        {
			get{ return GeneralIconListUi.FocusIcon; }
        }

		public unitItem FocusMixItem
        {
			get;
			protected set;
        }

	#endregion 武具屬性

        /// <summary>
        /// Requests the MixItem tutorial whenever the panel finishes opening. The same flag later
        /// decides the count limit and whether a confirm box is shown.
        /// </summary>
        public override void AfterOpen()
        {
            TutorialManager _manager = FrameworkManager.GetFramework<TutorialManager>();
            _manager.StartTutorial(E_TutorialFlag.MixItem);
        }

        /// <summary>
        /// Left empty; particle ordering for LevelUpShowVfx is handled in AddSortOrder instead.
        /// </summary>
        protected override void ParticleRendererResort()
        {

        }

        /// <summary>
        /// Takes two sorting slots, one for the panel canvas and one reserved for the level-up
        /// particles. For example, an input of 10 gives the canvas order 11 and returns 12 as the
        /// next free order.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            PanelCanvas.sortingOrder = inLastOrder = inLastOrder + 1;

            inLastOrder++;
            CanvasControl.ParticleRendererResort(LevelUpShowVfx.gameObject, PanelCanvas, 1);
            return inLastOrder;
        }

        /// <summary>
        /// Entry point from other panels. It stores the item to focus and the close callback, and
        /// cancels any running level-up show before rebuilding. The focused icon is scrolled into
        /// view only after Refresh has set the focus.
        /// </summary>
        public void Refresh( unitItem inFocus, Action<unitItem> inCloseCallback )
        {
            CanMakeCount = 9999;
            FocusMixItem = inFocus;
            mCloseCallback = inCloseCallback;

            //關閉升級表演
            LevelUpShow(false);

            Refresh();

            GeneralIconListUi.ScrollToIcon(FocusIcon);
        }

        /// <summary>
        /// Rebuilds the icon list from the mix-table flags. Entries whose recipe ID is 0 or less
        /// are skipped. Each item gets the player's owned count when the player holds it, and
        /// otherwise keeps its default count. After sorting, the focus is restored by DataID, or it
        /// falls to the first icon when nothing was focused.
        /// </summary>
        public void Refresh()
        {
            CanMakeCount = 9999;

            List<unitMix> mixtableFlags = ManagerSave.Flags.MixtableFlags;
            List<unitItem> unitItemList = new List<unitItem>();
            for (int i = 0; i < mixtableFlags.Count; i++)
            {
                unitItem _unitItem = new unitItem();
                baseMix baseMixTable = mixtableFlags[i].Info;
                if (baseMixTable.ID <= 0)
                    continue;

                int itemId = baseMixTable.ItemId;
                _unitItem.Item_SetInfo(itemId);
                unitItem playerFilterItem = ManagerSave.Player.FindItem(itemId);
                if (playerFilterItem != null)
                {
                    _unitItem.OwnerCount = playerFilterItem.OwnerCount;
                }
                unitItemList.Add(_unitItem);
            }

            GeneralIconListUi.Refresh(unitItemList);

            SortUi.Initial(ESortType.SortItem, -1);
            SortUi.OnSortCallback = OnButtonSortClicked;

			// Sorting happens before focus selection, so "first icon" means first in the current
			// sort order.
			GeneralIconListUi.Sort<unitItem>( SortUi.CurrentOption, SortUi.SortDir );
			if( FocusMixItem == null )
			{
				if( GeneralIconListUi.Icons.Count > 0 )
				{
					GeneralIconListUi.SetFocus( GeneralIconListUi.Icons[ 0 ] );
					FocusMixItem = GeneralIconListUi.Icons[ 0 ].ItemData;
				}
			}
			else
			{
				GeneralIcon find_icon = null;
				foreach( GeneralIcon icon in GeneralIconListUi.Icons )
				{
					if( icon.ItemData.DataID == FocusMixItem.DataID )
					{
						find_icon = icon;
						break;
					}
				}
				// When the stored item no longer appears in the list, focus is left unchanged.
				if( find_icon != null )
				{
					find_icon.Focus = true;
					GeneralIconListUi.SetFocus( find_icon );
				}
			}
			RefreshItemMixInfo();
		}

		/// <summary>
		/// Finds the recipe whose item gift matches the focused icon and fills each material slot.
		/// CanMakeCount becomes the smallest of the per-material limits and the coin limit. For
		/// example, 1000 coins at price 300 allows 3, and a material needing 2 with 5 owned allows
		/// 2, so the limit shown is 2. While the tutorial is unfinished the limit is forced to 1.
		/// </summary>
		public void RefreshItemMixInfo()
		{
			ItemInfoUi.Refresh( FocusIcon == null ? null : FocusIcon.ItemData );

			List<unitMix> mixtableFlags = ManagerSave.Flags.MixtableFlags;
			for (int i = 0; i < mixtableFlags.Count; i++)
			{
				FocusMixTable = mixtableFlags[i].Info;
				if (FocusMixTable.Gift.GiftKind == E_OwnerKind.Item && FocusMixTable.Gift.GiftID == FocusIcon.ItemData.DataID)
					break;
			}

			// Slots whose kind is neither Material nor Item are hidden. The RefreshMatData
			// overloads only handle indices 0 to 2.
			int mat_len = FocusMixTable.Materials.Length;
			for( int i = 0; i < mat_len; ++i )
			{
				if( FocusMixTable.Materials[ i ].Kind == E_OwnerKind.Material )
				{
					baseMaterial item = ManagerData.GameData.GetMaterial( FocusMixTable.Materials[ i ].DataID );
					RefreshMatData( item, i );
				}
				else if( FocusMixTable.Materials[ i ].Kind == E_OwnerKind.Item )
				{
					baseItem item = ManagerData.GameData.GetItem( FocusMixTable.Materials[ i ].DataID );
					RefreshMatData( item, i );
				}
				else
				{
					if( i == 0 )
					{
						MatImage1.gameObject.SetActive( false );
					}
					else if( i == 1 )
					{
						MatImage2.gameObject.SetActive( false );
					}
					else if( i == 2 )
					{
						MatImage3.gameObject.SetActive( false );
					}
				}
			}

			int player_have_money = ManagerSave.Player.PlayerCoin;
			int mix_need_money = FocusMixTable.Price;
			// Integer division, so a partial make rounds down: 250 coins at price 100 gives 2.
			int coin_make_count = player_have_money / mix_need_money;
			if (coin_make_count < CanMakeCount)
				CanMakeCount = coin_make_count;

			bool tutorialFinished = FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MixItem);
			if (tutorialFinished == false)
				CanMakeCount = 1;

			// With at least one craft possible, the count controls and Make button are enabled and
			// the prices are drawn in the normal color. Otherwise the controls are disabled and
			// the shortage label is shown.
			if (CanMakeCount > 0)
			{
				UIHelper.SetInteractable(SbCount, true);
				UIHelper.SetActive(TextCount, true);
				UIHelper.SetInteractable(ButtonDecrease, true);
				UIHelper.SetInteractable(ButtonIncrease, true);
				TextCountLess.gameObject.SetActive(false);
				MakeItemButton.interactable = true;

				UIHelper.SetText(TextCount, CurrectMakeCount.ToString() + "/" + CanMakeCount.ToString());
				SbCount.value = (float)(CurrectMakeCount / CanMakeCount);

				int make_item_cost = mix_need_money * CurrectMakeCount;
				UIHelper.SetText(TextMakeItemCost, make_item_cost.ToString());
				UIHelper.SetColor(TextMakeItemCost, ColorSetting.Instance.GetTextColor("TextPrice"));
				UIHelper.SetColor(TextNowOwnCoin, ColorSetting.Instance.GetTextColor("TextPrice"));
			}
			else
			{
				UIHelper.SetInteractable(SbCount, false);
				UIHelper.SetActive(TextCount, false);
				UIHelper.SetInteractable(ButtonDecrease, false);
				UIHelper.SetInteractable(ButtonIncrease, false);
				TextCountLess.gameObject.SetActive(true);
				MakeItemButton.interactable = false;

				// Text turns red only when coins cannot cover a single make. If only materials are
				// short, the colors keep whatever they were set to last.
				if (coin_make_count == 0)
				{
					UIHelper.SetColor(TextMakeItemCost, ColorSetting.Instance.GetTextColor("TextRed"));
					UIHelper.SetColor(TextNowOwnCoin, ColorSetting.Instance.GetTextColor("TextRed"));
				}
				// When nothing can be made, the price of a single make is shown instead of price
				// times count.
				UIHelper.SetText(TextMakeItemCost, mix_need_money.ToString());
			}
			// The owned coin amount is appended in its short display form after the cost text.
			UIHelper.SetText(TextNowOwnCoin, " / " + ManagerSave.Player.ShortCoin);
		}

		/// <summary>
		/// Fills material slot 0, 1 or 2 for an item-type ingredient. The sprite loads
		/// asynchronously from the item icon bundle. The cost text reads "required/owned", shown in
		/// red with the icon faded to 0.3 alpha when the player has fewer than required. The slot's
		/// limit is then folded into CanMakeCount. A slot with an empty IconID is hidden and does
		/// not limit the count.
		/// </summary>
		public void RefreshMatData( baseItem mat, int index )
		{
			switch (index)
			{
				case 0:
					if (string.IsNullOrEmpty(mat.IconID) == false)
					{
						ManagerBundle.GameBundle.GetSpriteAsync(mat.IconID, E_BundleKind.Icon_Items, this.MatImage1);
						UIHelper.SetText(MatName1, mat.Name);
						int owner_count = FocusMixTable.Materials[0].CheckValue;
						int item_count = ManagerSave.Player.FindItemCount(mat.ID);

						if (item_count < owner_count)
						{
							MatCostCount1.color = new Color(1f, 0f, 0f, 1f);
							MatImage1.color = new Color(MatImage1.color.r, MatImage1.color.g, MatImage1.color.b, 0.3f);
						}
						else
						{
							MatCostCount1.color = new Color(1f, 1f, 1f, 1f);
							MatImage1.color = new Color(MatImage1.color.r, MatImage1.color.g, MatImage1.color.b, 1f);
						}

						MatCostCount1.text = owner_count.ToString() + "/" + item_count.ToString();
						ReCalCanMakeItemCount(item_count, owner_count);
						MatImage1.gameObject.SetActive(true);
					}
					else
					{
						MatImage1.gameObject.SetActive(false);
					}
					break;
				case 1:
					if (string.IsNullOrEmpty(mat.IconID) == false)
					{
						ManagerBundle.GameBundle.GetSpriteAsync(mat.IconID, E_BundleKind.Icon_Items, this.MatImage2);
						UIHelper.SetText(MatName2, mat.Name);
						int owner_count = FocusMixTable.Materials[1].CheckValue;
						int item_count = ManagerSave.Player.FindItemCount(mat.ID);

						if (item_count < owner_count)
						{
							MatCostCount2.color = new Color(1f, 0f, 0f, 1f);
							MatImage2.color = new Color(MatImage2.color.r, MatImage2.color.g, MatImage2.color.b, 0.3f);
						}
						else
						{
							MatCostCount2.color = new Color(1f, 1f, 1f, 1f);
							MatImage2.color = new Color(MatImage2.color.r, MatImage2.color.g, MatImage2.color.b, 1f);
						}

						MatCostCount2.text = owner_count.ToString() + "/" + item_count.ToString();
						ReCalCanMakeItemCount(item_count, owner_count);
						MatImage2.gameObject.SetActive(true);
					}
					else
					{
						MatImage2.gameObject.SetActive(false);
					}
					break;
				case 2:
					if (string.IsNullOrEmpty(mat.IconID) == false)
					{
						ManagerBundle.GameBundle.GetSpriteAsync(mat.IconID, E_BundleKind.Icon_Items, this.MatImage3);
						UIHelper.SetText(MatName3, mat.Name);
						int owner_count = FocusMixTable.Materials[2].CheckValue;
						int item_count = ManagerSave.Player.FindItemCount(mat.ID);

						if (item_count < owner_count)
						{
							MatCostCount3.color = new Color(1f, 0f, 0f, 1f);
							MatImage3.color = new Color(MatImage3.color.r, MatImage3.color.g, MatImage3.color.b, 0.3f);
						}
						else
						{
							MatCostCount3.color = new Color(1f, 1f, 1f, 1f);
							MatImage3.color = new Color(MatImage3.color.r, MatImage3.color.g, MatImage3.color.b, 1f);
						}

						MatCostCount3.text = owner_count.ToString() + "/" + item_count.ToString();
						ReCalCanMakeItemCount(item_count, owner_count);
						MatImage3.gameObject.SetActive(true);
					}
					else
					{
						MatImage3.gameObject.SetActive(false);
					}
					break;
			}
		}

		/// <summary>
		/// Same slot filling as the baseItem overload, but it loads from the material icon bundle
		/// and counts owned materials instead of items.
		/// </summary>
		public void RefreshMatData( baseMaterial mat, int index )
		{
			switch( index )
			{
			case 0:
				if( string.IsNullOrEmpty( mat.IconID ) == false )
				{
					ManagerBundle.GameBundle.GetSpriteAsync( mat.IconID, E_BundleKind.Icon_Materials, MatImage1 );
					UIHelper.SetText( MatName1, mat.Name );
					int owner_count = FocusMixTable.Materials[ 0 ].CheckValue;
					int mat_count = ManagerSave.Player.FindMaterialCount( mat.ID );

					if( mat_count < owner_count )
					{
						MatCostCount1.color = new Color( 1f, 0f, 0f, 1f );
						MatImage1.color = new Color( MatImage1.color.r, MatImage1.color.g, MatImage1.color.b, 0.3f );
					}
					else
					{
						MatCostCount1.color = new Color( 1f, 1f, 1f, 1f );
						MatImage1.color = new Color( MatImage1.color.r, MatImage1.color.g, MatImage1.color.b, 1f );
					}
					MatCostCount1.text = owner_count.ToString() + "/" + mat_count.ToString();
					ReCalCanMakeItemCount(mat_count, owner_count);
					MatImage1.gameObject.SetActive(true);
				}
				else
				{
					MatImage1.gameObject.SetActive(false);
				}
				break;
			case 1:
				if( string.IsNullOrEmpty( mat.IconID ) == false )
				{
					ManagerBundle.GameBundle.GetSpriteAsync( mat.IconID, E_BundleKind.Icon_Materials, MatImage2 );
					UIHelper.SetText( MatName2, mat.Name );
					int owner_count = FocusMixTable.Materials[ 1 ].CheckValue;
					int mat_count = ManagerSave.Player.FindMaterialCount( mat.ID );

					if( mat_count < owner_count )
					{
						MatCostCount2.color = new Color( 1f, 0f, 0f, 1f );
						MatImage2.color = new Color( MatImage2.color.r, MatImage2.color.g, MatImage2.color.b, 0.3f );
					}
					else
					{
						MatCostCount2.color = new Color( 1f, 1f, 1f, 1f );
						MatImage2.color = new Color( MatImage2.color.r, MatImage2.color.g, MatImage2.color.b, 1f );
					}
					MatCostCount2.text = owner_count.ToString() + "/" + mat_count.ToString();
					ReCalCanMakeItemCount(mat_count, owner_count);
					MatImage2.gameObject.SetActive(true);
				}
				else
				{
					MatImage2.gameObject.SetActive(false);
				}
				break;
			case 2:
				if( string.IsNullOrEmpty( mat.IconID ) == false )
				{
					ManagerBundle.GameBundle.GetSpriteAsync( mat.IconID, E_BundleKind.Icon_Materials, MatImage3 );
					UIHelper.SetText( MatName3, mat.Name );
					int owner_count = FocusMixTable.Materials[ 2 ].CheckValue;
					int mat_count = ManagerSave.Player.FindMaterialCount( mat.ID );

					if( mat_count < owner_count )
					{
						MatCostCount3.color = new Color( 1f, 0f, 0f, 1f );
						MatImage3.color = new Color( MatImage3.color.r, MatImage3.color.g, MatImage3.color.b, 0.3f );
					}
					else
					{
						MatCostCount3.color = new Color( 1f, 1f, 1f, 1f );
						MatImage3.color = new Color( MatImage3.color.r, MatImage3.color.g, MatImage3.color.b, 1f );
					}
					MatCostCount3.text = owner_count.ToString() + "/" + mat_count.ToString();
					ReCalCanMakeItemCount(mat_count, owner_count);
					MatImage3.gameObject.SetActive(true);
				}
				else
				{
					MatImage3.gameObject.SetActive(false);
				}
				break;
			}
		}

		/// <summary>
		/// Lowers CanMakeCount to the number of whole crafts this ingredient allows. For example,
		/// owning 7 with 3 needed per craft gives 2. It never raises the limit.
		/// </summary>
		private void ReCalCanMakeItemCount( int owncount, int requestcount )
		{
			int maxCountTmp = owncount / requestcount;
			if (maxCountTmp < CanMakeCount)
				CanMakeCount = maxCountTmp;
		}

		/// <summary>
		/// Re-clicking the focused icon does nothing. Any other icon resets the count to the
		/// minimum and CanMakeCount to 9999 before the recipe info is recomputed.
		/// </summary>
		public void OnIconClicked( GeneralIcon inIcon )
        {
			UIAudioHelper.Play(eAudioType.Select);
			if ( FocusIcon == inIcon )
            {
                return;
            }
			CurrectMakeCount = MinMakeCount;
			CanMakeCount = 9999;
			GeneralIconListUi.SetFocus( inIcon );
            FocusMixItem = inIcon.ItemData;
			RefreshItemMixInfo();
		}

        /// <summary>
        /// Sorts the icon GameObjects under the container directly by the chosen option and
        /// direction.
        /// </summary>
        public void OnButtonSortClicked(SortOption inOption, ESortDirection inDir)
        {
            GeneralIconListUi.Container.gameObject.SortChilds<GeneralIcon, unitItem>(inOption, inDir);
        }

		public void OnButtonCloseClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);
			OnClosePanel();

            if ( mCloseCallback != null )
			{
				mCloseCallback(null);
				mCloseCallback = null;
			}
		}

		private void OnClosePanel()
		{
			ClosePanel();
		}

		/// <summary>
		/// Steps the count up, clamped to [MinMakeCount, CanMakeCount], and moves the bar to (count
		/// - min) / (max - min). With max 5, a count of 3 gives 2/4 = 0.5. When max equals min the
		/// bar is set to 1 rather than dividing by zero.
		/// </summary>
		public void OnButtonIncreaseClicked()
		{
			UIAudioHelper.Play(eAudioType.Drag);
			float total = CanMakeCount - MinMakeCount;
			CurrectMakeCount = Mathf.Clamp(CurrectMakeCount + 1, MinMakeCount, CanMakeCount);
			TextCount.text = CurrectMakeCount.ToString() + "/" + CanMakeCount.ToString();
			_scrollbarSkipChange = true;
			if (CurrectMakeCount > MinMakeCount)
				SbCount.value = ((CurrectMakeCount - MinMakeCount) / total);
			else if (CurrectMakeCount == MinMakeCount && CanMakeCount > MinMakeCount)
				SbCount.value = 0;
			else
				SbCount.value = 1;

			UpdateMakeItemCostInfo();
		}

		/// <summary>
		/// Mirror of the increase handler: it steps down within the same clamp and maps the count
		/// to the bar the same way.
		/// </summary>
		public void OnButtonDecreaseClicked()
		{
			UIAudioHelper.Play(eAudioType.Drag);
			float total = CanMakeCount - MinMakeCount;
			CurrectMakeCount = Mathf.Clamp(CurrectMakeCount - 1, MinMakeCount, CanMakeCount);
			TextCount.text = CurrectMakeCount.ToString() + "/" + CanMakeCount.ToString();
			_scrollbarSkipChange = true;
			if (CurrectMakeCount > MinMakeCount)
				SbCount.value = ((CurrectMakeCount - MinMakeCount) / total);
			else if (CurrectMakeCount == MinMakeCount && CanMakeCount > MinMakeCount)
				SbCount.value = 0;
			else
				SbCount.value = 1;

			UpdateMakeItemCostInfo();
		}

		/// <summary>
		/// Maps the bar position back to a count by flooring. With max 5 and min 1, a value of 0.6
		/// gives floor(0.6 × 4) + 1 = 3. The result is clamped to the allowed range.
		/// </summary>
		public void OnScrollBarCountChanged(float inValue)
		{
			if (_scrollbarSkipChange)
			{
				_scrollbarSkipChange = false;
				return;
			}

			float total = CanMakeCount - MinMakeCount;
			CurrectMakeCount = Mathf.Clamp(Mathf.FloorToInt(inValue * total) + MinMakeCount, MinMakeCount, CanMakeCount);
			TextCount.text = CurrectMakeCount.ToString() + "/" + CanMakeCount.ToString();

			UpdateMakeItemCostInfo();
		}

		/// <summary>
		/// Rewrites each material slot as "required × count / owned". For example, 3 per craft at
		/// count 4 shows "12/owned". A slot whose lookup returns ID 0, or whose kind is neither
		/// Material nor Item, gets empty text. The coin cost is also scaled by the count.
		/// </summary>
		public void UpdateMakeItemCostInfo()
		{
			int mat_len = FocusMixTable.Materials.Length;
			for (int i = 0; i < mat_len; ++i)
			{
				string owner_info = string.Empty;
				if (FocusMixTable.Materials[i].Kind == E_OwnerKind.Material)
				{
					baseMaterial mat = ManagerData.GameData.GetMaterial(FocusMixTable.Materials[i].DataID);
					if (mat.ID != 0)
					{
						int owner_count = ManagerSave.Player.FindMaterialCount(mat.ID);
						owner_info = (FocusMixTable.Materials[i].CheckValue * CurrectMakeCount).ToString() + "/" + owner_count.ToString();
					}
				}
				else if (FocusMixTable.Materials[i].Kind == E_OwnerKind.Item)
				{
					baseItem mat = ManagerData.GameData.GetItem(FocusMixTable.Materials[i].DataID);
					if (mat.ID != 0)
					{
						int owner_count = ManagerSave.Player.FindItemCount(mat.ID);
						owner_info = (FocusMixTable.Materials[i].CheckValue * CurrectMakeCount).ToString() + "/" + owner_count.ToString();
					}
				}

				if (i == 0)
				{
					UIHelper.SetText(MatCostCount1, owner_info);
				}
				else if (i == 1)
				{
					UIHelper.SetText(MatCostCount2, owner_info);
				}
				else if (i == 2)
				{
					UIHelper.SetText(MatCostCount3, owner_info);
				}
				
			}

			int mix_need_money = FocusMixTable.Price * CurrectMakeCount;
			UIHelper.SetText(TextMakeItemCost, mix_need_money.ToString());
		}

		/// <summary>
		/// Builds the confirmation text with one "NameXamount" line per ingredient, then the total
		/// coin cost and the product with its count. While the MixItem tutorial is unfinished, the
		/// craft is sent immediately without a confirm box.
		/// </summary>
		public void OnButtonMakeItemClick()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			string info = string.Empty;
			int mat_len = FocusMixTable.Materials.Length;
			for (int i = 0; i < mat_len; ++i)
			{
				if (FocusMixTable.Materials[i].Kind == E_OwnerKind.Material)
				{
					baseMaterial mat = ManagerData.GameData.GetMaterial(FocusMixTable.Materials[i].DataID);
					if (mat.ID != 0)
					{
						info = info + mat.Name + "X";
						int _num = FocusMixTable.Materials[i].CheckValue * CurrectMakeCount;
						info = info + _num.ToString() + "\n";
					}
				}
				else if (FocusMixTable.Materials[i].Kind == E_OwnerKind.Item)
				{
					baseItem mat = ManagerData.GameData.GetItem(FocusMixTable.Materials[i].DataID);
					if (mat.ID != 0)
					{
						info = info + mat.Name + "X";
						int _num = FocusMixTable.Materials[i].CheckValue * CurrectMakeCount;
						info = info + _num.ToString() + "\n";
					}
				}
			}

			int mix_need_money = FocusMixTable.Price * CurrectMakeCount;
			info = info + LocalizeManager.Instance.GetMessage("MixItemPanel_CostCoin") + mix_need_money.ToString() + "\n";

			info = info + LocalizeManager.Instance.GetMessage("MixItemPanel_Make") + FocusMixItem.Name + " X " + CurrectMakeCount.ToString();

			TutorialManager _manager = FrameworkManager.GetFramework<TutorialManager>();
			if (_manager.IsTutorialFinished(E_TutorialFlag.MixItem))
			{
				MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MixItemPanel_ConfirmMessage"), info, (result) =>
				{
					if (result)
					{
						DoMakerMix();
					}
				}, new PlayerHaveUI.OwnerKindParam() { Kind = E_OwnerKind.Coin });
			}
			else
			{
				DoMakerMix();
			}
		}

		/// <summary>
		/// Sends the recipe ID and count to the server. The end sound plays before the server
		/// result is checked. A failed check stops there, so local data is only updated on success.
		/// </summary>
		public void DoMakerMix()
		{
			JSONObject _send = new JSONObject();
			_send.AddField("mixid", FocusMixTable.ID);
			_send.AddField("mixcount", CurrectMakeCount);
			_send.AddField("mixfinish", true);
			ManagerConnect.Item.DoMakerMix(_send, (_callback) =>
			{
				UIAudioHelper.Play(eAudioType.MixEnd);
				string pageTitle = LocalizeManager.Instance.GetMessage("PageTitle_MixItem");
				if (ManagerInfo.ServerCallbackCheck(pageTitle, _callback) == false)
				{
					return;
				}

				ProcessMakeItemCallback(_callback);
			});
		}

		/// <summary>
		/// Applies each entry of the response's destroy array to the player save, then the reward
		/// under the "MixItem" log action. A RewardPanel is opened for any returned reward, and an
		/// open InspectPanel is refreshed. Refresh runs last so the owned counts and craft limit
		/// reflect the consumed ingredients.
		/// </summary>
		private void ProcessMakeItemCallback( JSONObject _json )
		{
			JSONObject destroy = _json["destroy"];
			if (destroy != null)
			{
				for (int i = 0; i < destroy.Count; ++i)
				{
					JSONObject destroyJson = destroy[i];

					DestroyData destroyData = JsonSerializer.s_JsonSerializer.Deserialize<DestroyData>(destroyJson.ToString());
					ManagerSave.Player.UpdateDestroy(destroyData);
				}
			}

			LogParam logParam = new LogParam();
			logParam.Event = string.Empty;
			logParam.Action = "MixItem";
			logParam.Label = string.Empty;
			logParam.Value = 0;
			RewardData item = ManagerSave.Player.UpdateReward(_json["reward"], logParam);
			if (item != null)
			{
				RewardPanel rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
				if (rewardPanel != null)
				{
					rewardPanel.Refresh(item, null);
				}
			}

			InspectPanel inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
			if (inspectPanel != null)
			{
				inspectPanel.Refresh(true);
			}

			Refresh();
		}

		//點擊升級按鈕
		public void OnButtonLevelClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			if (FocusIcon.ItemData.IsMaxLevel == true)
				return;

			// The level panel reports back through the callback. Only a true result plays the
			// show, and Refresh runs partway through the show rather than immediately.
			MixLevelPanel panel = CanvasControl.Instance.ShowPanel<MixLevelPanel>("UGuiPrefabs/MixLevelPanel");
			panel.Refresh(FocusIcon.ItemData, (inRefresh) =>
			{
				if (inRefresh)
				{
					LevelUpShow(true, () => Refresh());
				}
			});
		}

		//升級表演
		public void LevelUpShow(bool inOnOff, Action inFinished = null )
		{
			if( _coroutineLevelUpShow != null )
			{
				StopCoroutine( _coroutineLevelUpShow );
			}
			_coroutineLevelUpShow = null;

			if (inOnOff == false)
			{
				UIHelper.SetActive(LevelUpShowRoot, false);
			}
			else
			{
				_coroutineLevelUpShow = StartCoroutine(ProcessLevelUpShow(inFinished));
			}
		}
		/// <summary>
		/// Timeline: wait Time1, then scale LevelTarget to TargetScale and back as a two-loop yoyo.
		/// After Time2, which is the outward half only, inFinished runs. After Time3 more the root
		/// is hidden and the scale reset. With times 0.2, 0.3 and 1, the callback runs at 0.5s and
		/// the root hides at 1.5s.
		/// </summary>
		private IEnumerator ProcessLevelUpShow(Action inFinished = null)
		{
			UIAudioHelper.Play(eAudioType.Reward);
			UIHelper.SetActive(LevelUpShowRoot, true);

			if (LevelUpShowVfx != null)
			{
				LevelUpShowVfx.Play();
			}

			LevelTarget.transform.localScale = new Vector3(1, 1, 1);
			yield return new WaitForSeconds(LevelUpShowTime1);
			LevelTarget.transform.DOScale(TargetScale, LevelUpShowTime2).SetEase(LevelTargetEase).SetLoops(2, LoopType.Yoyo);
			yield return new WaitForSeconds(LevelUpShowTime2);

			if (inFinished != null)
				inFinished();

			yield return new WaitForSeconds(LevelUpShowTime3);
			UIHelper.SetActive(LevelUpShowRoot, false);
			LevelTarget.transform.localScale = new Vector3(1, 1, 1);
		}
		/// <summary>
		/// Plays the level-up show with no completion callback, so nothing is refreshed.
		/// </summary>
		public void OnButtonTestShowClicked()
		{
			LevelUpShow(true);
		}
	}
}
