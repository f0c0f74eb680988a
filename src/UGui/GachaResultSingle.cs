/*
 * Shows a single gacha reward icon on its own canvas. Resort copies the parent canvas's layer and
 * sorting layer, sets the given order and passes it to the icon. Refresh loads the reward, stores
 * the spawn time and re-sorts the icon against the page canvas. Play starts the icon's animation,
 * waits the stored spawn time and then calls the finish callback, replacing any earlier run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace UGui
{
    public class GachaResultSingle : MonoBehaviour
    {
        public Canvas PageCanvas;
        public GachaResultIcon Icon;    
        
        public OwnerKindData Data { get; protected set; }

        private Coroutine _coroutine;
        private float _spawnSec;

        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            PageCanvas.gameObject.layer = inParentCanvas.gameObject.layer;
            PageCanvas.sortingLayerID = inParentCanvas.sortingLayerID;        
            PageCanvas.sortingOrder = inSortOrder;

            Icon.Resort(PageCanvas, inSortOrder);
        }

        public void Refresh(OwnerKindData inData, float inSpawnSec)
        {
            StopPlay();

            Data = inData;
            _spawnSec = inSpawnSec;
            Icon.Refresh(Data);
            Icon.Resort(PageCanvas, PageCanvas.sortingOrder);
        }

        public void Play(System.Action inFinished)
        {
            StopPlay();

            _coroutine = StartCoroutine(ProcessPlay(inFinished));
        }

        public void StopPlay()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            _coroutine = null;
        }

        protected IEnumerator ProcessPlay(Action inFinished)
        {
            Icon.Play();
            // The delay comes from Refresh, so Refresh must run before Play.
            yield return new WaitForSeconds(_spawnSec);

            if (inFinished!=null)
            {
                inFinished();
            }
        }
    }
}
