/*
 * Lays out a batch of gacha results as rows of icons and reveals them one at a time. Refresh
 * splits the data into rows of RowIconCount, fills one row view per chunk and sorts each row into
 * PageCanvas. Play walks every icon in row order, starting each one and waiting _spawnSec before
 * the next, then calls the finish callback. SkipPlay removes the remaining waits. Play reads
 * ResultRows, so Refresh has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace UGui
{
    public class GachaResultMulti : MonoBehaviour
    {
        //Ref & Prefab
        public GachaResultRow ResultRowPrefab;

        //Inspector Set
        public int RowIconCount;

        public GameObject Container;
        public Canvas PageCanvas;

        //Properties
        public List<OwnerKindData> Datas { get; protected set; }
        public List<List<OwnerKindData>> RowDatas { get; protected set; }
        public List<GachaResultRow> ResultRows { get; protected set; }

        //Field
        private Coroutine _coroutine;

        private float _spawnSec;
        /// <summary>
        /// Set by SkipPlay and cleared by each Refresh.
        /// </summary>
        private bool _skip;

        #region Public

        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            // The page canvas takes the parent's layer and sorting layer, and the given order is
            // then passed on to every row.
            PageCanvas.gameObject.layer = inParentCanvas.gameObject.layer;
            PageCanvas.sortingLayerID = inParentCanvas.sortingLayerID;
            PageCanvas.sortingOrder = inSortOrder;

            if (ResultRows != null)
            {
                foreach (var row in ResultRows)
                {
                    row.Resort(PageCanvas, inSortOrder);
                }
            }
        }

        public void Refresh(List<OwnerKindData> inDatas, float inSpawnSec)
        {
            StopPlay();

            _skip = false;

            Datas = inDatas;
            _spawnSec = inSpawnSec;

            // With null data the method returns early and RowDatas and ResultRows keep their
            // previous values.
            if (Datas == null)
                return;

            RowDatas = Datas.Split(RowIconCount);
            if (RowDatas == null)
                return;

            // Each row is paired with the chunk at the same index, so the list must hold at least
            // RowDatas.Count rows.
            ResultRows = Container.GetComponentsInChildren(ResultRowPrefab, RowDatas.Count);
            for (int i = 0; i < ResultRows.Count; i++)
            {
                ResultRows[i].Refresh(RowDatas[i], inSpawnSec);
                // Rows use the page canvas's current order, which the last Resort set.
                ResultRows[i].Resort(PageCanvas, PageCanvas.sortingOrder);
            }
        }

        public void Play(Action inFinished)
        {
            StopPlay();
            _coroutine = StartCoroutine(ProcessPlay(inFinished));
        }

        public void StopPlay()
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;
        }

        #endregion

        #region Protected & Private

        protected IEnumerator ProcessPlay(Action inFinished)
        {
            foreach (var row in ResultRows)
            {
                foreach (var icon in row.Icons)
                {
                    icon.Play();
                    // Once skipped, all remaining icons start in the same frame, but each one
                    // still runs its own SpawnSec spawn effect.
                    if (!_skip)
                        yield return new WaitForSeconds(_spawnSec);
                }
            }

            // The callback never runs if StopPlay interrupts the coroutine first.
            if (inFinished != null)
                inFinished();
        }

        public void SkipPlay()
        {
            _skip = true;
        }

        #endregion
    }
}
