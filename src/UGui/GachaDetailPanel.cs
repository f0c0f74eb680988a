/*
 * Shows the odds and the possible rewards for one lottery. Refresh writes the localised chance
 * texts and hides any line whose chance is 0. It then gathers the gifts from all tables, keeping
 * one per GiftID, sorts them by Quality from highest to lowest and fills one icon per gift.
 * Finally it focuses the first icon. SetFocusIcon keeps the focus flags, FocusIcon and DetailIcon
 * consistent, both from Refresh and whenever the focus changes later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UGui
{
    public class GachaDetailPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GachaDetailPanel";

        public GeneralIcon DetailIcon;
        public GeneralIcon GachaDetailPrefab;
        public GridLayoutGroup GachaDetailContainer;
        public List<GeneralIcon> GachaDetailItems;
      
        public Text[] EquipChances;
        public Text MaterialChances;
        public Text FragmentChances;
        public Text ItemChances;

        public GeneralIcon FocusIcon { get; protected set; }

        public void Refresh(baseLottery gachadata)
        {
            int EquipChanceLenth = gachadata.EquipQualityChances.Count;
            // Text slots past the number of equipment chances in the data are left exactly as they
            // were.
            for (int i = 0; i < EquipChances.Length; i++) 
            {
                if (i < EquipChanceLenth)
                {
                    UIHelper.SetText(EquipChances[i], string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Equip"), gachadata.EquipQualityChances[i].Quality, gachadata.EquipQualityChances[i].Chance));
                    UIHelper.SetActive(EquipChances[i], gachadata.EquipQualityChances[i].Chance > 0);
                }
            }

            UIHelper.SetText(MaterialChances, string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Material"), gachadata.MaterialChance));
            UIHelper.SetText(FragmentChances, string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Fragment"), gachadata.FragmentChances));
            UIHelper.SetText(ItemChances, string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Item"), gachadata.ItemChances));

            UIHelper.SetActive(MaterialChances, gachadata.MaterialChance > 0);
            UIHelper.SetActive(FragmentChances, gachadata.FragmentChances > 0);
            UIHelper.SetActive(ItemChances, gachadata.ItemChances > 0);

            var LstGifts = new List<baseGift>();
            foreach (var Table in gachadata.Tables)
            {
                foreach (var gift in Table.Gifts)
                {
                    // Keeps the first gift seen for each GiftID across all tables; a lookup result
                    // whose GiftID is 0 is treated as not yet listed.
                    var temp = LstGifts.Find(tmp => tmp.GiftID == gift.GiftID);
                    if (temp.GiftID == 0)
                    {
                        LstGifts.Add(gift);
                    }
                }
            }
            var SortOption = new SortOption
            {
                FieldNames = new string[] { "Quality" }
            };

            // Sorting uses the field named "Quality", in descending order, so the best gifts come
            // first.
            LstGifts = SortHelper.Sort(LstGifts, SortOption, ESortDirection.Desc);

            // The loop below indexes this list with gift indices, so it must hold at least
            // LstGifts.Count icons.
            GachaDetailItems = GachaDetailContainer.gameObject.GetComponentsInChildren(GachaDetailPrefab, LstGifts.Count);

            for (int i = 0; i < LstGifts.Count; i++)
            {
                var Icon = GachaDetailItems[i];
                var gift = LstGifts[i];

                var data = new OwnerKindData(gift);
                Icon.Refresh(data);

                UIHelper.SetActive(Icon.ImageBar, true);
                // The name label is shown only on character-fragment icons.
                UIHelper.SetActive(Icon.TextName, Icon.Kind == E_OwnerKind.CharacterFragment);
            }

            //重置container位置
            GachaDetailContainer.transform.localPosition = new Vector2(GachaDetailContainer.transform.localPosition.x, 0);

            // With no icons there is no focus, and DetailIcon is refreshed with null.
            if(GachaDetailItems.Count > 0)
            {
                FocusIcon = GachaDetailItems[0];
                GachaDetailItems[0].Focus = true;
            }
            else
            {
                FocusIcon = null;
            }
            // 強制設定當前詳情
            SetFocusIcon(FocusIcon);
        }

        public void SetFocusIcon(GeneralIcon inIcon)
        {
            // Every icon is compared, so only the matching one keeps focus; a null argument clears
            // focus on all of them.
            foreach (var icon in GachaDetailItems)
            {
                icon.Focus = (icon == inIcon);
            }

            this.FocusIcon = inIcon;

            this.DetailIcon.Refresh(this.FocusIcon);
        }

        public void OnButtonCloseClicked()
        {
            // The cancel sound plays before the panel closes.
            UIAudioHelper.Play(eAudioType.Cancel);
            OnClosePanel();
        }

        void OnClosePanel()
        {
            ClosePanel();
        }
    }
}
