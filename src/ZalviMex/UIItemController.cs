/*
 * Holds the battle item bar as parallel lists that all use the same slot index: item info, skills,
 * remaining count, starting count, elapsed cooldown and cooldown length. SetItem fills the regular
 * slots, and SetSupportItem fills slot SupportIdx when a support item arrives. Pointer events
 * track a press across icons and, on release, go through ProcessItemClick, which checks count and
 * cooldown before raising ClickItemEvent. UpdateItemProgress advances the cooldowns each time it
 * is called, and RemoveCount restarts an item's cooldown after use. A cheat toggle bypasses the
 * count and cooldown checks and freezes the counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

namespace ZalviMex
{
    public class UIItemController : MonoBehaviour
    {
        /// <summary>
        /// Index of the support-item slot in every list and in UIItemList.
        /// </summary>
        public const int SupportIdx = 5;
        public List<UIItemUnit> UIItemList;
        public Sprite BackSpriteIce;
        public Sprite BackSpriteFire;
        public Sprite BackSpriteEarth;
        public Sprite BackSpriteThunder;
        public Sprite BackSpriteNormal;
        public Sprite ButtonSpriteIce;
        public Sprite ButtonSpriteFire;
        public Sprite ButtonSpriteEarth;
        public Sprite ButtonSpriteThunder;
        public Sprite ButtonSpriteNormal;
        public List<unitItem> ItemInfoList;
        public List<baseSkill[]> SkillInfoList;
        /// <summary>
        /// ItemCountList holds the remaining uses, and ItemTotalCount holds the count each slot
        /// started with; their difference feeds GetTotalUseItemCount.
        /// </summary>
        public List<int> ItemCountList;
        public List<int> ItemTotalCount;
        /// <summary>
        /// ItemCD is elapsed cooldown time counting up, and ItemCdTimeData is the full cooldown
        /// length. An item is ready once the elapsed time reaches the length.
        /// </summary>
        public List<float> ItemCD;
        public List<float> ItemCdTimeData;

        /// <summary>
        /// Pointer state: the slot last pressed or entered, whether a press is in progress, and
        /// whether the pointer is currently over an icon.
        /// </summary>
        public int NowSelectidx = 0;
        public bool IsPointDown = false;
        public bool IsEnterIcon = false;

        public DelegateClickItem ClickItemEvent;

        /// <summary>
        /// When true, clicks skip the count and cooldown checks, and AddCount and RemoveCount
        /// change nothing.
        /// </summary>
        private bool bCheat = false;

        /// <summary>
        /// Rebuilds every list from the battle's item data, so any previously set support slot is
        /// discarded. inData.Count must have at least as many entries as inData.Item, and
        /// UIItemList at least as many units.
        /// </summary>
        public void SetItem(InitBattleItemData inData)
        {
            List<unitItem> ListItems = inData.Item;
            List<int> ListItemsCount = inData.Count;

            ItemInfoList = new List<unitItem>();
            SkillInfoList = new List<baseSkill[]>();
            ItemCountList = new List<int>();
            ItemTotalCount = new List<int>();
            ItemCD = new List<float>();
            ItemCdTimeData = new List<float>();

            for (int i = 0; i < ListItems.Count; i++)
            {
                ItemCountList.Add(ListItemsCount[i]);
                ItemTotalCount.Add(ListItemsCount[i]);
                ItemInfoList.Add(ListItems[i]);
                ItemCD.Add(ListItems[i].CoolDownTime);
                // Elapsed cooldown starts equal to the full length, so each item can be used at
                // once.
                ItemCdTimeData.Add(ListItems[i].CoolDownTime);
                if (ListItems[i].ItemInfo.Enable)
                {
                    SkillInfoList.Add(ListItems[i].SkillInfo);
                }
                else
                {
                    // A disabled item still gets a two-element skill array, so all the lists stay
                    // the same length and index-aligned.
                    SkillInfoList.Add(new baseSkill[2]);
                }
            }

            //設定顯示icon
            for (int i = 0; i < ListItems.Count; i++)
            {
                SetItemImage(i, ItemInfoList[i].Picture, ItemInfoList[i].Property, ItemInfoList[i].IsAttackTypeIcon);
                SetCount(i, ItemCountList[i]);
                SetCoolDown(i);
                UIItemList[i].SetSimpleHintText(ItemInfoList[i].SimpleDescription);
                UIItemList[i].ShowSimpleHint(false, 0);
            }

            // Gathers the effect and sub-effect IDs of every enabled skill and plays each at a
            // fixed position (0,-100,0). An ID shared by several skills is played once per
            // occurrence.
            List<string> effect_Temp = new List<string>();
            for (int index = 0; index < SkillInfoList.Count; index++)
            {
                for (int sskill_index = 0; sskill_index < SkillInfoList[index].Length; sskill_index++)
                {
                    if (SkillInfoList[index][sskill_index].Enable)
                    {
                        if (!string.IsNullOrEmpty(SkillInfoList[index][sskill_index].EffectID))
                        {
                            effect_Temp.Add(SkillInfoList[index][sskill_index].EffectID);
                        }
                        if (!string.IsNullOrEmpty(SkillInfoList[index][sskill_index].SubEffectID))
                        {
                            effect_Temp.Add(SkillInfoList[index][sskill_index].SubEffectID);
                        }
                    }
                }
            }
            Vector3 vDefault = new Vector3(0, -100, 0);
            for (int i = 0; i < effect_Temp.Count; i++)
            {
                Singleton<Obrivel.VisualEffectSingleton>.Instance.Play(effect_Temp[i], vDefault, Vector3.zero, true);
            }
        }

        /// <summary>
        /// Builds the item from its ID and places it in slot SupportIdx, appending to the lists
        /// when they are that short or shorter and otherwise replacing the slot. Appending lands at
        /// index SupportIdx only when exactly SupportIdx regular items were set before; the slot is
        /// read back just below.
        /// </summary>
        public void SetSupportItem(int inID, int inCount)
        {
            unitItem item_info = new unitItem();
            item_info.Item_SetInfo(inID);
            item_info.OwnerCount = inCount;
            if (ItemCountList.Count <= SupportIdx)
            {
                ItemCountList.Add(inCount);
                ItemTotalCount.Add(inCount);
                ItemInfoList.Add(item_info);
                ItemCD.Add(item_info.CoolDownTime);
                ItemCdTimeData.Add(item_info.CoolDownTime);
                if (item_info.ItemInfo.Enable)
                {
                    SkillInfoList.Add(item_info.SkillInfo);
                }
                else
                {
                    SkillInfoList.Add(new baseSkill[2]);
                }
            }
            else
            {
                ItemCountList[SupportIdx] = inCount;
                ItemTotalCount[SupportIdx] = inCount;
                ItemInfoList[SupportIdx] = item_info;
                ItemCD[SupportIdx] = item_info.CoolDownTime;
                ItemCdTimeData[SupportIdx] = item_info.CoolDownTime;
                if (item_info.ItemInfo.Enable)
                {
                    SkillInfoList[SupportIdx] = item_info.SkillInfo;
                }
                else
                {
                    SkillInfoList[SupportIdx] = new baseSkill[2];
                }
            }

            SetItemImage(SupportIdx, ItemInfoList[SupportIdx].Picture, ItemInfoList[SupportIdx].Property, ItemInfoList[SupportIdx].IsAttackTypeIcon);
            SetCount(SupportIdx, ItemCountList[SupportIdx]);
            SetCoolDown(SupportIdx);
            UIItemList[SupportIdx].SetSimpleHintText(ItemInfoList[SupportIdx].SimpleDescription);
            UIItemList[SupportIdx].ShowSimpleHint(false, 0);
        }

        public void ActiveSupportItem(bool bActive)
        {
            UIItemList[SupportIdx].ActiveUnit(bActive);
        }

        public void ShowSupportItem(bool bShow)
        {
            UIItemList[SupportIdx].ShowItem(bShow);
        }

        public void ShowItemUnit(bool bShow)
        {
            for (int i = 0; i < UIItemList.Count; i++)
            {
                UIItemList[i].ShowItem(bShow);
            }
        }

        public void ActiveItemUnit(bool bActive)
        {
            for (int i = 0; i < UIItemList.Count; i++)
            {
                UIItemList[i].ActiveUnit(bActive);
            }
        }

        /// <summary>
        /// Rejects out-of-range slots and empty slots silently, while out-of-stock or cooling items
        /// get a punch animation instead.
        /// </summary>
        public void ProcessItemClick(int idx)
        {
            if (idx >= ItemInfoList.Count)
            {
                return;
            }
            if (ItemInfoList[idx].DataID <= 0 || SkillInfoList[idx].Length == 0)
            {
                return;
            }
            if (ItemCountList[idx] <= 0 && !bCheat)
            {
                PlayItemUICancel(idx);
                return;
            }
            // The item is still cooling: for example, 4 s elapsed of a 10 s cooldown is rejected.
            if (ItemCD[idx] < ItemCdTimeData[idx] && !bCheat)
            {
                PlayItemUICancel(idx);
                return;
            }
            PlayTapVfx(idx);
            if (ClickItemEvent != null)
            {
                ClickItemEvent(idx, ItemInfoList[idx], SkillInfoList[idx]);
            }
        }

        public void ProcessOnHold(int idx)
        {
            Debug.Log("ProcessOnHold: " + idx);
        }

        /// <summary>
        /// Loads the item picture when one is named and hides the unit otherwise. The back image is
        /// enabled only for attack-type icons, and the background, mask and button sprites follow
        /// the element, with Normal as the fallback.
        /// </summary>
        public void SetItemImage(int idx, string strPicture, E_Property eType, bool bAttackType)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemUnit unit = UIItemList[idx];

            if (string.IsNullOrEmpty(strPicture))
            {
                unit.ShowItem(false);
            }
            else
            {
                ManagerBundle.GameBundle.GetSpriteAsync(strPicture, E_BundleKind.Items, unit.ItemImage, true);

                if (unit != null)
                {
                    UGui.UIHelper.SetEnable(unit.BackImage, bAttackType);
                }
            }

            switch (eType)
            {
                case E_Property.Earth:
                    unit.BackImage.sprite = BackSpriteEarth;
                    unit.MaskImage.sprite = ButtonSpriteEarth;
                    unit.ButtonImage.sprite = ButtonSpriteEarth;
                    break;
                case E_Property.Fire:
                    unit.BackImage.sprite = BackSpriteFire;
                    unit.MaskImage.sprite = ButtonSpriteFire;
                    unit.ButtonImage.sprite = ButtonSpriteFire;
                    break;
                case E_Property.Ice:
                    unit.BackImage.sprite = BackSpriteIce;
                    unit.MaskImage.sprite = ButtonSpriteIce;
                    unit.ButtonImage.sprite = ButtonSpriteIce;
                    break;
                case E_Property.Thunder:
                    unit.BackImage.sprite = BackSpriteThunder;
                    unit.MaskImage.sprite = ButtonSpriteThunder;
                    unit.ButtonImage.sprite = ButtonSpriteThunder;
                    break;
                default:
                    unit.BackImage.sprite = BackSpriteNormal;
                    unit.MaskImage.sprite = ButtonSpriteNormal;
                    unit.ButtonImage.sprite = ButtonSpriteNormal;
                    break;
            }
        }

        public void SetItemMask(int idx, float iNow, float iTotal)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            // A zero total is shown as a mask of 1 of 1, in place of passing the zero on.
            if (iTotal == 0)
            {
                UIItemList[idx].SetMaskFillAmount(1, 1);
            }
            else
            {
                UIItemList[idx].SetMaskFillAmount(iNow, iTotal);
            }
        }

        public void SetCount(int idx, int inCount)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].SetCount(inCount);
        }

        public void AddCount(int idx)
        {
            if (idx >= ItemCountList.Count)
            {
                return;
            }
            if (bCheat)
            {
                return;
            }
            SetCount(idx, ++ItemCountList[idx]);
        }

        /// <summary>
        /// With bBingo, the count is not reduced and the BINGO leader skill fires at the unit's
        /// transform. In every non-cheat case, the cooldown restarts from 0.
        /// </summary>
        public void RemoveCount(int idx, bool bBingo = false)
        {
            if (idx >= ItemCountList.Count)
            {
                return;
            }
            if (bCheat)
            {
                return;
            }
            if (bBingo)
            {
                Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.BINGO, UIItemList[idx].GetTransform());
            }
            else
            {
                ItemCountList[idx]--;
            }
            SetCount(idx, ItemCountList[idx]);
            ItemCD[idx] = 0;
            SetCoolDown(idx);
        }

        /// <summary>
        /// These setters have no range check, so an index past the lists throws.
        /// </summary>
        public void SetItemDataCount(int idx, int inValue)
        {
            ItemCountList[idx] = inValue;
            SetCount(idx, inValue);
        }

        public void SetItemDataTotal(int idx, int inValue)
        {
            ItemTotalCount[idx] = inValue;
        }

        public int GetItemCount(int idx)
        {
            if (idx >= ItemCountList.Count)
            {
                return 0;
            }
            return ItemCountList[idx];
        }

        public void SetCDData(int idx, float inValue)
        {
            ItemCD[idx] = inValue;
            SetCoolDown(idx);
        }

        /// <summary>
        /// A slot with no uses left is shown with a cleared cooldown (0, 0), whatever its timer
        /// holds.
        /// </summary>
        public void SetCoolDown(int idx)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            if (ItemCountList[idx] == 0)
            {
                UIItemList[idx].SetCD(0, 0);
            }

            else
            {
                UIItemList[idx].SetCD(ItemCD[idx], ItemCdTimeData[idx]);
            }
        }

        public void SetCoolDown(int idx, float inRate)
        {
            if (idx >= ItemCD.Count)
            {
                return;
            }
            // Sets elapsed time as a fraction of the full cooldown; for example, a 10 s cooldown
            // at rate 0.5 becomes 5 s elapsed.
            float temp = ItemCdTimeData[idx] * inRate;
            ItemCD[idx] = temp;
            SetCoolDown(idx);
        }

        public Transform GetUITransform(int idx)
        {
            if (idx >= UIItemList.Count)
            {
                return null;
            }
            return UIItemList[idx].GetTransform();
        }

        public Vector3 GetUIPosition(int idx)
        {
            if (idx >= UIItemList.Count)
            {
                return Vector3.zero;
            }
            return UIItemList[idx].GetTransform().position;
        }

        /// <summary>
        /// Each call flips the cheat state on or off.
        /// </summary>
        public void CheatFullItem()
        {
            bCheat = !bCheat;
        }

        public void UpdateItemProgress(float fRate = 1.0f)
        {
            for (int i = 0; i < ItemCD.Count; i++)
            {
                // Elapsed time grows without limit, scaled by fRate: one 0.016 s frame at rate 2
                // adds 0.032 s. Only slots with uses left refresh their display.
                ItemCD[i] += Time.deltaTime * fRate;
                if (ItemCountList[i] != 0)
                {
                    SetCoolDown(i);
                }
            }
        }

        public void PlayItemUICancel(int idx)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].PlayPunch();
        }

        public void PlayTapVfx(int idx)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].PlayTapVfx();
        }

        public string GetItemIconName(int idx)
        {
            return ItemInfoList[idx].Icon;
        }

        public void PlayItemText(int idx, string inString, float inTime)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].PlayText(inString, inTime);
        }

        #region Trigger Events

        /// <summary>
        /// Enter and exit only act while a press is in progress, so hovering without pressing
        /// changes nothing.
        /// </summary>
        public void OnTriggerPointEnter(int idx)
        {
            if (!IsPointDown)
            {
                return;
            }
            IsEnterIcon = true;
            NowSelectidx = idx;
            ShowItemSimpleHint(true, idx, 0);
            PlayClick(true, idx);
        }

        public void OnTriggerPointExit(int idx)
        {
            if (!IsPointDown)
            {
                return;
            }
            IsEnterIcon = false;
            ShowItemSimpleHint(false, NowSelectidx, 0);
            PlayClick(false, idx);
        }

        /// <summary>
        /// The hint is requested with a 0.3 s delay here, whereas entering another icon during the
        /// press shows it without delay.
        /// </summary>
        public void OnTriggerPointDown(int idx)
        {
            IsPointDown = true;
            IsEnterIcon = true;
            NowSelectidx = idx;
            ShowItemSimpleHint(true, idx, 0.3f);
            PlayClick(true, idx);
        }

        /// <summary>
        /// A click is processed only if the press is still over an icon and the hint is not
        /// reported as showing. The hint is hidden and the press cleared in every case.
        /// </summary>
        public void OnTriggerPointUp(int idx)
        {
            if (IsPointDown && IsEnterIcon)
            {
                PlayClick(false, NowSelectidx);
                if (!IsSimpleHintActive(idx))
                {
                    ProcessItemClick(NowSelectidx);
                }
            }
            ShowItemSimpleHint(false, NowSelectidx, 0);
            IsPointDown = false;
        }

        #endregion

        public void ShowItemSimpleHint(bool bShow, int idx = 0, float delay = 0)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].ShowSimpleHint(bShow, delay);
        }

        public void ActiveItemSimpleHint(bool bActive, int idx = 0)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].SimpleHintEnable(bActive);
        }

        public void ActiveAllSimpleHint(bool bActive)
        {
            for (int i = 0; i < UIItemList.Count; i++)
            {
                UIItemList[i].SimpleHintEnable(bActive);
            }
        }

        public bool IsSimpleHintActive(int idx = 0)
        {
            if (idx >= UIItemList.Count)
            {
                return false;
            }
            return UIItemList[idx].IsSimpleHintShowing();
        }

        /// <summary>
        /// Passing false also ends any press in progress, so a later release does not trigger a
        /// click.
        /// </summary>
        public void DeselectItem(bool bShow)
        {
            if (bShow)
            {
                ActiveAllSimpleHint(true);
            }
            else
            {
                IsPointDown = false;
                IsEnterIcon = false;
                ShowItemSimpleHint(false, NowSelectidx, 0);
                ActiveAllSimpleHint(false);
            }
        }

        public void PlayClick(bool bPlay, int idx)
        {
            if (idx >= UIItemList.Count)
            {
                return;
            }
            UIItemList[idx].PlayClick(bPlay);
        }

        /// <summary>
        /// Sums starting count minus remaining count over all slots; for example, totals [3,2] and
        /// remaining counts [1,2] give 2.
        /// </summary>
        public int GetTotalUseItemCount()
        {
            int iTotal = 0;
            for (int i = 0; i < ItemTotalCount.Count; i++)
            {
                iTotal += ItemTotalCount[i] - ItemCountList[i];
            }
            return iTotal;
        }

        /// <summary>
        /// Returns the transform that SupportUI flies its item icon toward.
        /// </summary>
        public Transform GetSupportIconTransform()
        {
            if (UIItemList[SupportIdx] != null)
            {
                return UIItemList[SupportIdx].transform;
            }
            return null;
        }


    }
}
