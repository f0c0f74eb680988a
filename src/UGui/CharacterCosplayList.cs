/*
 * Builds the list of owned characters that have at least one cosplay entry and manages which of
 * them is focused. Refresh collects these characters from cosplay data, binds one icon each, sorts
 * them, then re-focuses FocusCharacterId. SetFocusTemp may set that id beforehand without touching
 * the icons. SetFocus falls back to the first icon when the requested character is absent, then
 * highlights it, optionally scrolls to it and reports it through OnFocusNotify.
 */
using UnityEngine;
using System.Collections.Generic;
using Obrivel.Security;
using UnityEngine.UI;
using System;

namespace UGui
{
    public class CharacterCosplayList : MonoBehaviour
    {
        public GameObject Container;
        public CharacterIcon IconPrefab;
        public ScrollRect ScrollRect;
        public SortUI SortUi;
        public Action<CharacterIcon> OnFocusNotify;

        public int FocusCharacterId { get; protected set; }
        public CharacterIcon FocusIcon { get; protected set; }
        public unitCharacter FocusCharacter { get; protected set; }
        public List<unitCharacter> Datas { get; protected set;}
        public List<CharacterIcon> Icons { get; protected set;}

        /// <summary>
        /// Each character appears once, in the order of its first cosplay entry. Characters the
        /// player does not own are skipped.
        /// </summary>
        public List<unitCharacter> GetCosplayCharacterList()
        {
            var datas = new List<unitCharacter>();
            var cosplays = ManagerData.GameData.GetCosplayData();
            for (int i = 0; i < cosplays.Count; i++)
            {
                var z = cosplays[i];
                var itsId = z.CharacterId;
                if (datas.Exists(x => x.DataID == itsId))
                {
                    continue;
                }
                var d = ManagerSave.Player.FindCharacter(itsId);
                if (d != null)
                {
                    datas.Add(d);
                }
            }
            return datas;
        }

        public void Refresh()
        {
            Datas = GetCosplayCharacterList();
            // The loop below indexes Icons up to Datas.Count.
            Icons = Container.GetComponentsInChildren<CharacterIcon>(IconPrefab, Datas.Count);
            for (int i = 0; i < Datas.Count; i++)
            {
                Icons[i].Refresh(Datas[i]);
            }

            SortUi.Initial(ESortType.SortCharacter, -1);
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.gameObject.SetActive(true);
            SortUi.DoSort();

            // Reapplies the remembered or pending id. An id of 0, or one missing from the list,
            // falls back to the first icon.
            SetFocus(FocusCharacterId);
        }
        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            Container.SortChilds<CharacterIcon, unitCharacter>(inSortOption, inSortDir);
        }

        public void OnIconClicked(CharacterIcon inIcon)
        {
            if(inIcon == null || inIcon.Data == null)
            {
                return;
            }
            UIAudioHelper.Play(eAudioType.Select);
            SetFocus(inIcon.Character);
        }

        /// <summary>
        /// Only stores the id; no icon is highlighted until the next Refresh or SetFocus call.
        /// </summary>
        public void SetFocusTemp(int inID)
        {
            FocusCharacterId = inID;
        }
        public void SetFocus(int inID)
        {
            // With no icons nothing changes and OnFocusNotify is not called.
            if(Icons == null || Icons.Count == 0)
            {
                return;
            }
            var icon = Icons.Find(x => x.Character.DataID == inID);
            SetFocus(icon != null ? icon.Character : null);
        }
        public CharacterIcon SetFocus(unitCharacter inCharacter, bool inAutoScrollTo = false)
        {
            // FocusIcon is overwritten before the empty check, so an empty list leaves it null.
            FocusIcon = GetIcon(inCharacter);
            if (Icons == null || Icons.Count == 0)
            {
                return FocusIcon;
            }
            if (FocusIcon == null)
            {
                // Any unmatched character, including null, falls back to the first icon, so a
                // non-empty list always has a focus.
                FocusIcon = Icons[0];
            }

            FocusCharacter = FocusIcon.Character;
            FocusCharacterId = FocusCharacter.DataID;
            foreach (var i in Icons)
            {
                i.SetFocus(i == FocusIcon);
            }
            // FocusIcon is non-null here, so inAutoScrollTo alone decides the scroll. The int
            // overload and OnIconClicked call this with the default false.
            if (FocusIcon != null && inAutoScrollTo)
            {
                ScrollToIcon(FocusIcon);
            }
            if(OnFocusNotify != null)
            {
                OnFocusNotify(FocusIcon);
            }
            return FocusIcon;
        }

        public CharacterIcon GetIcon(unitCharacter inCharacter)
        {
            if (Icons == null || Icons.Count == 0)
            {
                return null;
            }
            return Icons.Find(x => x.Data == inCharacter);
        }

        public void ScrollToIcon(CharacterIcon inIcon)
        {
            if (ScrollRect == null || inIcon == null || Container == null) return;
            var layoutGroup = Container.GetComponent<GridLayoutGroup>();
            if (layoutGroup == null) return;

            // Example with FixedRowCount 3 and 10 icons: row is clamp(3 - 1) = 2 and column is
            // floor(10 / 2) = 5. Icon index 7 gives columnIndex 2 and rowIndex 1, so horizontal is
            // 0.4 and vertical is 1 - 0.5 = 0.5.
            var allIconCount = Icons.Count;
            var column = 1;
            var row = 1;
            switch (layoutGroup.constraint)
            {
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    column = Mathf.Clamp(layoutGroup.constraintCount, 1, int.MaxValue);
                    row = Mathf.Clamp(Mathf.FloorToInt(allIconCount / (float)column) - 1, 1, int.MaxValue);
                    break;

                case GridLayoutGroup.Constraint.FixedRowCount:
                    row = Mathf.Clamp(layoutGroup.constraintCount - 1, 1, int.MaxValue);
                    column = Mathf.Clamp(Mathf.FloorToInt(allIconCount / (float)row), 1, int.MaxValue);
                    break;

                default:
                    return;
            }

            var columnIndex = inIcon.IconIndex % column;
            var rowIndex = inIcon.IconIndex / column;
            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp(columnIndex / (float)column, 0, 1);
            // The row fraction is subtracted from 1 because a vertical normalized position of 1 is
            // the top of a ScrollRect.
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1 - (rowIndex / (float)row), 0, 1);
        }

    }
}
