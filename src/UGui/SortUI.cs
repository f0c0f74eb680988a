/*
 * Binds a sort button and a pair of direction buttons to the option lists in SortHelper, saving
 * the chosen option and direction in PlayerPrefs. Initial must run first: it loads the options and
 * the saved state. After that, each button handler updates the state, saves it and raises
 * OnSortCallback with the current option and direction, so the owner can re-sort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class SortUI : MonoBehaviour
    {
        public Action<SortOption, ESortDirection> OnSortCallback;

        public Text TextSortName;

        public Button ButtonSort;

        public Button ButtonAsc;

        public Button ButtonDesc;

        private int _sortKind = 0;

        public List<SortOption> SortOptions { get; protected set; }

        public ESortType SortType { get; protected set; }

        public ESortDirection SortDir { get; protected set; }

        public void Initial(ESortType inType, int inDefaultKind = -1)
        {
            SortType = inType;
            SortOptions = SortHelper.GetSortOptions(inType);
            SortDir = (ESortDirection)SortHelper.GetSortDir(inType);
            RefreshDirection();

            // With at most one option there is nothing to cycle, so the sort button is hidden;
            // this also keeps OnSortButtonClicked from being used with a count of zero.
            if (SortOptions == null || SortOptions.Count <= 1)
            {
                UIHelper.SetActive(ButtonSort, false);
                SortKind = 0;
            }
            else
            {
                UIHelper.SetActive(ButtonSort, true);
                // A non-negative inDefaultKind overrides the saved kind and is wrapped; for
                // example, 5 with 3 options gives 2. The saved kind is used as it is, and
                // CurrentOption falls back to an empty SortOption when it is out of range.
                SortKind = inDefaultKind < 0 ? SortHelper.GetSortKind(inType) : inDefaultKind % SortOptions.Count;
            }

            TextSortName.text = SortCaption;
        }

        public string SortCaption {
            get { return LocalizeManager.Instance.GetMessage(CurrentOption.Name); }
        }

        public SortOption CurrentOption
        {
            get { return (SortOptions == null || SortKind >= SortOptions.Count )?new SortOption(): SortOptions[SortKind]; }
        }

        public int SortKind
        {
            get { return _sortKind; }
            set {
                _sortKind = value;
                TextSortName.text = SortCaption;
            }
        }

        public void DoSort()
        {
            if (OnSortCallback != null)
            {
                OnSortCallback(CurrentOption, SortDir);
            }
        }

        public void OnSortButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Select, 0,1);

            // Cycles through the kinds 0, 1, ..., Count-1 and back to 0.
            SortKind = (_sortKind + 1 ) % SortOptions.Count;
            SortHelper.SetSortKind(SortType, SortKind);
            DoSort();
        }

        public void OnSortButtonAscClicked()
        {
            UIAudioHelper.Play(eAudioType.Select, 0,1);

            // Only the button for the current direction is visible, so clicking it flips to the
            // other direction. The sort runs with the new direction before it is saved and the
            // buttons are swapped.
            SortDir = ESortDirection.Desc;
            DoSort();
            SortHelper.SetSOrtDir(SortType, SortDir);
            RefreshDirection();
        }

        public void OnSortButtonDescClicked()
        {
            UIAudioHelper.Play(eAudioType.Select, 0,1);

            SortDir = ESortDirection.Asc;
            DoSort();
            SortHelper.SetSOrtDir(SortType, SortDir);
            RefreshDirection();
        }

        protected void RefreshDirection()
        {
            UIHelper.SetActive(ButtonAsc, SortDir == ESortDirection.Asc);
            UIHelper.SetActive(ButtonDesc, SortDir == ESortDirection.Desc);
        }
    }
}
