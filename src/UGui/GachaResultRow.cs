/*
 * Holds one row of gacha result icons. Refresh stores the rewards, obtains an icon list sized to
 * their count from Container and fills icon i with reward i. A null list returns early and keeps
 * the previous icons. Resort passes the parent canvas and sort order on to every icon.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace UGui
{
    public class GachaResultRow : MonoBehaviour
    {
        public GachaResultIcon ResultIconPrefab;
        public GameObject Container;

        public List<OwnerKindData> Datas { get; protected set; }
        public List<GachaResultIcon> Icons { get; protected set; }

        private Coroutine _coroutine;

        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            foreach (var icon in Icons)
            {
                icon.Resort(inParentCanvas, inSortOrder);
            }
        }

        public void Refresh(List<OwnerKindData> inDatas, float inSpawnSec)
        {
            StopPlay();

            Datas = inDatas;
            if (Datas==null)
            {
                return;
            }

            Icons = Container.GetComponentsInChildren(ResultIconPrefab, Datas.Count);
            for (int i=0;i<Icons.Count;i++)
            {
                Icons[i].Refresh(Datas[i]);
            }
        }

        public void StopPlay()
        {
            if (_coroutine!=null)
            {
                StopCoroutine(_coroutine);
            }

            _coroutine = null;
        }
    }
}
