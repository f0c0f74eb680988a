/*
 * Builds and manages the scrollable list of character fragments. Refresh merges saved fragments
 * with owned characters that have none, binds one icon per entry, applies the sort UI, then
 * focuses either a fixed tutorial character or the last focused id. SetFocus normalizes the
 * requested id, highlights the matching icon, optionally scrolls to it and reports it through
 * OnFocusNotify. GetIcon and ScrollToIcon serve SetFocus.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;

public class CharacterFragmentListUI : MonoBehaviour
{
    public CharacterFragmentIcon IconPrefab;
    public ScrollRect ScrollRect;
    public GameObject Container;
    public SortUI SortUi;
    public Action<CharacterFragmentIcon> OnFocusNotify;

    public int FocusCharacterId { get; protected set; }
    public CharacterFragmentIcon FocusIcon { get; protected set; }
    public List<CharacterFragmentData> Datas { get; protected set;}
    public List<CharacterFragmentIcon> Icons { get; protected set;}
    public bool Initialized { get; protected set; }
    /// <summary>
    /// Filled with the prefab's name on the first Refresh, so each icon can be renamed with an
    /// index suffix.
    /// </summary>
    private string _prefabName = string.Empty;


    public List<CharacterFragmentData> GetFragmentDataList()
    {
        // Starts from a copy of the saved fragment list. It then appends a zero-count entry for
        // every owned character lacking one, so owned characters appear even without fragments.
        var data = new List<CharacterFragmentData>(ManagerSave.Player.CharacterFragments);
        foreach (var character in ManagerSave.Player.Characters)
        {
            var z = character;
            if (data.Exists(x => x.character_id == z.DataID))
            {
                continue;
            }

            data.Add(new CharacterFragmentData()
                {
                    character_id = character.DataID,
                    character_count = 0,
                });
        }
        return data;
    }

    public void Refresh()
    {
        Debug.Log("FragmentListUI.Refresh");
        Initialized = true;
        if(string.IsNullOrEmpty(_prefabName))
        {
            _prefabName = IconPrefab.name;
        }
        Datas = GetFragmentDataList();
        // The extension receives the prefab and the needed count. The loop below indexes Icons up
        // to Datas.Count.
        Icons = Container.GetComponentsInChildren<CharacterFragmentIcon>(IconPrefab, Datas.Count);
        for (int i = 0; i < Datas.Count; i++)
        {
            var icon = Icons[i];
            var data = Datas[i];
            icon.name = _prefabName + "_" + i;
            icon.Refresh(data);
        }

        // OnSortClicked is registered before DoSort, and sorting happens only after every icon
        // holds its data.
        SortUi.Initial(ESortType.SortCharcterFragment, -1);
        SortUi.OnSortCallback = OnSortClicked;
        SortUi.gameObject.SetActive(true);
        SortUi.DoSort();

        // Until the fragment tutorial is finished, focus goes to a fixed character id instead of
        // the previous selection.
        if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Fragment))
        {
            SetFocus(11001, true);
        }
        else
        {
            SetFocus(FocusCharacterId, true);
        }
    }

    public CharacterFragmentIcon SetFocus(int inCharacterId, bool inAutoScrollTo = false)
    {
        // Id 0 is replaced by the first icon's character id. A nonzero id with no entry in Datas
        // is reset to 0 but not replaced, so GetIcon is then asked for id 0 directly.
        if (inCharacterId == 0)
        {
            if (Icons != null && Icons.Count > 0)
            {
                inCharacterId = Icons[0].FragmentData.character_id;
            }
        }
        else
        {
            if (Icons == null || Icons.Count <= 0 || !Datas.Exists(x => x.character_id == inCharacterId))
            {
                inCharacterId = 0;
            }
        }

        FocusIcon = GetIcon(inCharacterId);
        FocusCharacterId = inCharacterId;
        // Only the icon equal to FocusIcon keeps its highlight; a null FocusIcon clears all of
        // them.
        if(Icons != null)
        {
            foreach (var i in Icons)
            {
                i.SetFocus(i == FocusIcon);
            }
        }
        if (FocusIcon != null && inAutoScrollTo)
        {
            ScrollToIcon(FocusIcon);
        }
        // Listeners are notified even when FocusIcon is null.
        if(OnFocusNotify != null)
        {
            OnFocusNotify(FocusIcon);
        }
        return FocusIcon;
    }

    public CharacterFragmentIcon GetIcon(int inCharacterId)
    {
        if (Icons == null || Icons.Count == 0)
        {
            return null;
        }
        return Icons.Find(x => x.FragmentData.DataId == inCharacterId);
    }

    public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
    {
        Container.SortChilds<CharacterFragmentIcon, CharacterFragmentData>(inSortOption, inSortDir);
    }

    // On single click
    public void OnIconClicked(CharacterFragmentIcon inIcon)
    {
        if(inIcon == null || inIcon.FragmentData == null)
        {
            return;
        }
        SetFocus(inIcon.FragmentData.DataId);
    }


    public void ScrollToIcon(CharacterFragmentIcon inIcon)
    {
        if (ScrollRect == null || inIcon == null || Container == null) return;
        var layoutGroup = Container.GetComponent<GridLayoutGroup>();
        if (layoutGroup == null) return;

        var allIconCount = Icons.Count;
        // Example with FixedColumnCount 4 and 10 icons: column is 4 and row is clamp(floor(2.5) -
        // 1) = 1. Icon index 6 gives columnIndex 2 and rowIndex 1, so horizontal is 0.5 and
        // vertical is clamp(1 - 1) = 0.
        var column = 1;
        var row = 1;
        switch (layoutGroup.constraint)
        {
            case GridLayoutGroup.Constraint.FixedColumnCount:
                column = Mathf.Clamp(layoutGroup.constraintCount, 1, int.MaxValue);
                // Both counts are clamped to at least 1, so the divisions below never divide by
                // zero.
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
        // The row fraction is subtracted from 1 because a vertical normalized position of 1 is the
        // top of a ScrollRect.
        ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1 - (rowIndex / (float)row), 0, 1);
    }
}
